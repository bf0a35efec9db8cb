/*
 * Lists the cast's actors, and each cell shows the actor's card icon and has a button that calls
 * the cell's Fire. Awake sets this object as the cell handler and hooks screen taps to hide the
 * view. The data source is assigned only in Start, after base.Start, from CastController.Shared.
 */
using System;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.Events;

namespace ZalneLia.Character.UI
{
    public class UIPersonnelManagementController : UIListController<Actor>, IDataHandler<Actor>
    {
        protected override void Awake()
        {
            base.Awake();
            dataHandler = this;

            TouchScreenController.OnTap += Hide;
        }

        void Hide(object sender, EventArgs e)
        {
            HideView(true);
        }

        protected override void OnDestroy()
        {
            // The event is static, so unsubscribing here stops a destroyed controller from still
            // receiving taps.
            TouchScreenController.OnTap -= Hide;

            base.OnDestroy();
        }

        protected override void Start()
        {
            base.Start();

            dataSource = CastController.Shared;
        }

        #region IDataHandler<Actor>

        public Actor Preprocess(Actor data)
        {
            return data;
        }

        public void Handle(Actor data, GameObject go)
        {
            UIActorCell actorCell = go.GetComponent<UIActorCell>();
            actorCell.actor = data;
            actorCell.icon.sprite = CharacterBank.Shared[data.cardDeck, data.cardName].icon;
            actorCell.button.onClick.AddListener(actorCell.Fire);
        }

        #endregion
    }
}
