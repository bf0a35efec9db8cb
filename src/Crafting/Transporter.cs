/*
 * A carrier that, when it arrives, hands each carried stack to the building it is inside if that
 * is a crafting building, and then destroys itself. Anywhere else it is destroyed with its goods
 * undelivered.
 */
using ZalneLia.Buildings;
using ZalneLia.Character;
using UnityEngine;

namespace ZalneLia.Crafting
{
    public class Transporter : CharacterEntity
    {
        public override void DidPathToBuilding()
        {
            base.DidPathToBuilding();

            foreach (Commodity commodity in inventory)
            {
                CraftingBuilding craftingBuilding = insideBuilding as CraftingBuilding;
                if (craftingBuilding != null)
                {
                    craftingBuilding.DeliverCommodity(commodity);
                }
            }

            Destroy(gameObject);
        }
    }
}
