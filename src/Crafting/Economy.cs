/*
 * Supplies commodities to buildings and spawns the transports that carry them. RequestCommodity
 * first buys the full amount if the title is in the Imports deck and funds allow. Otherwise it
 * takes the goods from a crafting building that holds enough of them. Either way the goods go into
 * a new transport's inventory, and the transport is sent along a path to the requesting building.
 * shared points to the last Economy whose Awake ran.
 */
using System.Collections.Generic;
using ZalneLia.AStar;
using ZalneLia.Buildings;
using ZalneLia.Character;
using ZalneLia.SerialEssence;
using UnityEngine;

namespace ZalneLia.Crafting
{
    public class Economy : MonoBehaviour
    {
        public static Economy shared;

        public GameObject transportPrefab;
        public Vector2Int deliveryPosition = Vector2Int.zero;

        void Awake()
        {
            shared = this;
        }

        // Buy from imports first, then take from storage buildings
        public int RequestCommodity(string title, string deck, int amount, BuildingEntity buildingEntity, out CharacterEntity transport)
        {
            // Only the title is matched against the Imports cards, while the purchase itself is
            // priced from the requested deck.
            List<CommodityCard> cards = CommodityBank.Shared.CardsInDeck("Imports");
            foreach (CommodityCard card in cards)
            {
                if (card.title == title)
                {
                    Commodity boughtCommodity = Commodity.BuyCommodity(title, deck, amount);
                    if (boughtCommodity != null)
                    {
                        transport = TransferToBuilding(boughtCommodity, buildingEntity);
                        // Returns the full requested amount, all of which the transport carries.
                        return amount;
                    }
                }
            }

            // Storage is searched only when importing failed, for example because the title is not
            // an import or cash is short.
            CraftingBuilding storageBuilding = BuildingController.BuildingWithCommodity(title, amount);

            if (storageBuilding != null)
            {
                // Pop takes the goods out of the source building's stock at once, before the
                // transport sets off.
                Commodity pulledCommodity = storageBuilding.inventory[title].Pop(amount);
                if (pulledCommodity != null)
                {
                    transport = TransferToBuilding(pulledCommodity, storageBuilding, buildingEntity);
                    return amount;
                }
            }

            // Zero with a null transport tells the caller that nothing was sent.
            transport = null;
            return 0;
        }

        public CharacterEntity TransferToBuilding(Commodity commodity, BuildingEntity toBuilding)
        {
            // Import deliveries start at the fixed deliveryPosition grid cell, converted to a
            // world position, and the transport is parented under the cast's transform.
            GameObject go = Instantiate(
                transportPrefab,
                AStarFinder.shared.grid.GlobalPosition(deliveryPosition),
                Quaternion.identity,
                CastController.SharedTransform()
            );
            CharacterEntity transport = go.GetComponent<CharacterEntity>();
            transport.PathToBuilding(toBuilding);
            transport.inventory.Add(commodity);

            return transport;
        }

        public CharacterEntity TransferToBuilding(Commodity commodity, BuildingEntity fromBuilding, BuildingEntity toBuilding)
        {
            // Storage deliveries start at the source building's inner entrance, and the transport
            // is marked as inside that building before it paths to the target.
            GameObject go = Instantiate(
                transportPrefab,
                AStarFinder.shared.grid.GlobalPosition(fromBuilding.WorldInnerEntrance),
                Quaternion.identity,
                CastController.SharedTransform()
            );
            CharacterEntity transport = go.GetComponent<CharacterEntity>();
            transport.insideBuilding = fromBuilding;
            transport.PathToBuilding(toBuilding);
            transport.inventory.Add(commodity);

            return transport;
        }
    }
}
