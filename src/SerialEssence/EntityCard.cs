/*
 * Serializable card holding the prefab that is instantiated when a saved entity naming this card
 * loads.
 */
using System;
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    [Serializable]
    public class EntityCard : Card
    {
        public GameObject prefab;
    }
}
