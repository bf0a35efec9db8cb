/*
 * Turns a scene object into a flat string-to-string dictionary and back. The dictionary holds a
 * stable GUID, the active flag, the GUID of a parent that also carries an Eidolon, and the local
 * position, scale and rotation components. Serializer restores it in three calls over every saved
 * dictionary: the first pass sets identity and active state, the second reattaches the parent, and
 * FromAspectDictionary writes the local transform. AspectOfTransform and AspectToTransform share
 * fixed key strings, so renaming a key on one side stops existing saves from loading.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    /// <summary>
    /// Contract for types that flatten themselves into string pairs; Eidolon saves in one call but
    /// spreads loading over several.
    /// </summary>
    public interface IAspect
    {
        Dictionary<string, string> ToAspectDictionary();
        void FromAspectDictionary(Dictionary<string, string> aspectDictionary);
    }

    public class Eidolon : MonoBehaviour, IAspect
    {
        /// <summary>
        /// Entities with this set survive ClearEntities during a load and are matched to saved data
        /// by GUID instead of being recreated from a card.
        /// </summary>
        public bool remainOnLoad;
        [HideInInspector] public string identifier;

        /// <summary>
        /// Creates and stores a new GUID on the first call when none is set, so the value then
        /// stays fixed for the object; a stored string that is not a valid GUID makes the Guid
        /// constructor throw FormatException.
        /// </summary>
        public Guid Identifier()
        {
            if (string.IsNullOrEmpty(identifier))
            {
                identifier = Guid.NewGuid().ToString();
            }

            return new Guid(identifier);
        }

        public virtual Dictionary<string, string> ToAspectDictionary()
        {
            var dictionary = new Dictionary<string, string>();
            dictionary["id"] = Identifier().ToString();
            dictionary["active"] = gameObject.activeInHierarchy.ToString();

            AspectOfTransform(ref dictionary);
            return dictionary;
        }

        public virtual void FromAspectDictionaryFirstPass(Dictionary<string, string> dictionary)
        {
            // An identifier that is already set is kept; the saved id is only adopted by an object
            // that has none yet.
            if (string.IsNullOrEmpty(identifier))
            {
                identifier = dictionary["id"];
            }

            gameObject.SetActive(bool.Parse(dictionary["active"]));
        }

        public virtual void FromAspectDictionarySecondPass(Dictionary<string, string> dictionary)
        {
            string parentId;
            Eidolon parent;
            // Reparents only when the save names a parent and that parent is already in
            // entityCache; otherwise the current parent stays. Assigning transform.parent keeps
            // the world pose, which is why the local values are written in a later pass.
            if (dictionary.TryGetValue("transform__parent__id", out parentId)
                && Serializer.entityCache.TryGetValue(new Guid(parentId), out parent))
            {
                transform.parent = parent.transform;
            }
        }

        public virtual void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
        {
            AspectToTransform(ref aspectDictionary);
        }

        internal void AspectOfTransform(ref Dictionary<string, string> dictionary)
        {
            // The parent link is stored only when the parent itself has an Eidolon, because
            // loading resolves parents through GUIDs alone.
            if (transform.parent != null)
            {
                var parent = transform.parent.GetComponent<Eidolon>();
                if (parent != null)
                {
                    dictionary["transform__parent__id"] = parent.Identifier().ToString();
                }
            }

            // Invariant culture fixes the decimal separator, e.g. 1.5 is written as 1.5 and not
            // 1,5, so a save parses the same under any locale.
            dictionary["transform__localPosition__x"] = transform.localPosition.x.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localPosition__y"] = transform.localPosition.y.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localPosition__z"] = transform.localPosition.z.ToString(CultureInfo.InvariantCulture);

            dictionary["transform__localScale__x"] = transform.localScale.x.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localScale__y"] = transform.localScale.y.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localScale__z"] = transform.localScale.z.ToString(CultureInfo.InvariantCulture);

            dictionary["transform__localRotation__x"] = transform.localRotation.x.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localRotation__y"] = transform.localRotation.y.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localRotation__z"] = transform.localRotation.z.ToString(CultureInfo.InvariantCulture);
            dictionary["transform__localRotation__w"] = transform.localRotation.w.ToString(CultureInfo.InvariantCulture);
        }

        internal void AspectToTransform(ref Dictionary<string, string> dictionary)
        {
            transform.localPosition = new Vector3(float.Parse(dictionary["transform__localPosition__x"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localPosition__y"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localPosition__z"], CultureInfo.InvariantCulture));

            transform.localRotation = new Quaternion(float.Parse(dictionary["transform__localRotation__x"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localRotation__y"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localRotation__z"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localRotation__w"], CultureInfo.InvariantCulture));

            transform.localScale = new Vector3(float.Parse(dictionary["transform__localScale__x"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localScale__y"], CultureInfo.InvariantCulture),
                float.Parse(dictionary["transform__localScale__z"], CultureInfo.InvariantCulture));
        }
    }
}
