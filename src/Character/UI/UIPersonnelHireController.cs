/*
 * Lists hireable personnel from the shared personnel files and turns a tapped entry into a spawned
 * character. Awake sets this object as the list's cell handler and PersonnelFiles.shared as its
 * data source, and any screen tap hides the view. Hiring spawns a character from the record's
 * card, copies the record's name and level onto its Actor, then removes the record from the files.
 * NewVacancies charges a cost, then clears the list, generates ten new records and rebuilds the
 * list.
 */
using System;
using ZalneLia.Character;
using ZalneLia.Crafting;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZalneLia.Character.UI
{
    public class UIPersonnelHireController : UIListController<Personnel>, IDataHandler<Personnel>
    {
        protected override void Awake()
        {
            base.Awake();
            dataHandler = this;
            dataSource = PersonnelFiles.shared;

            TouchScreenController.OnTap += Hide;
        }

        void Hide(object sender, EventArgs e)
        {
            HideView(true);
        }

        protected override void OnDestroy()
        {
            TouchScreenController.OnTap -= Hide;

            base.OnDestroy();
        }


        #region IDataHandler<Personnel>

        public Personnel Preprocess(Personnel data)
        {
            return data;
        }

        public void Handle(Personnel data, GameObject go)
        {
            UIPersonnelCell personnelCell = go.GetComponent<UIPersonnelCell>();
            personnelCell.nameText.text = string.Format("{0} (level {1})", data.givenName, data.level);
            personnelCell.icon.sprite = data.GetCard().icon;
            // The lambda captures this record and this cell, so a tap hires exactly the record the
            // cell shows.
            personnelCell.button.onClick.AddListener(() =>
            {
                Hire(data);
                personnelCell.Hire();
            });
        }

        public void Hire(Personnel data)
        {
            GameObject spawnedObject = CastController.SpawnCharacter(data.GetCard());
            Actor actor = spawnedObject.GetComponent<Actor>();
            actor.givenName = data.givenName;
            actor.experience.Level = data.level;
            // Stat maxima follow the level from the start, not from the first experience gained.
            actor.RecalculateExp(0);

            // Removing the record by identifier keeps a hired person off the list the next time it
            // is populated.
            PersonnelFiles.shared.RemoveFromFile(data.identifier);
        }


        public void NewVacancies(int cost)
        {
            if (Finance.StartTransaction(cost))
            {
                // DePopulate runs before new records are generated and Populate runs after, so the
                // list is rebuilt from the updated files.
                DePopulate();

                PersonnelFiles.shared.NewPersonnel(10);

                Populate();

                // The cost stays deducted, because ending the transaction only clears the pending
                // amount held by Finance.
                Finance.EndTransaction(cost);
            }
        }

        #endregion
    }
}
