/*
 * Saves every active Eidolon as an array of string dictionaries, written with BinaryFormatter to a
 * file under Application.persistentDataPath, and loads them back. A load reads and type-checks the
 * whole file first. It then destroys entities not marked remainOnLoad, fills entityCache with the
 * survivors, and runs three passes: create or find each entity, reattach parents, then apply
 * transforms. Cards are looked up across every IEntityBank found in loaded resources.
 * SerializeObject and DeserializeObject separately turn single objects into Base64 text, using
 * surrogates found by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    /// <summary>
    /// Adds the type a surrogate handles, which GetSelector uses as the registration key.
    /// </summary>
    public interface IUnitySerializationSurrogate : ISerializationSurrogate
    {
        Type Target { get; }
    }

    public static class Serializer
    {
        /// <summary>
        /// Maps GUIDs to live entities; it is rebuilt on every DeSerialize and read by Eidolon when
        /// resolving parents, so it only holds meaningful data once a load has begun.
        /// </summary>
        public static Dictionary<Guid, Eidolon> entityCache;
        
        private static Eidolon[] CollectEntities()
        {
            // FindObjectsOfTypeAll also returns prefab assets and inactive objects. The filters
            // keep only objects with no hide flags, an enabled component and an active GameObject,
            // so inactive entities are neither saved nor cleared.
            return Resources.FindObjectsOfTypeAll<Eidolon>().Where(entity =>
            {
                if (entity.hideFlags != HideFlags.None)
                {
                    return false;
                }
                if (!entity.isActiveAndEnabled)
                {
                    return false;
                }
                if (!entity.gameObject.activeInHierarchy)
                {
                    return false;
                }

                return true;
            }).ToArray();
        }
        
        private static void ClearEntities()
        {
            var array = CollectEntities();
            for (int i = 0; i < array.Length; i++)
            {
                // Only entities without remainOnLoad lose their GameObject; remainOnLoad ones stay
                // to be matched by GUID.
                if (!array[i].remainOnLoad)
                {
                    UnityEngine.Object.Destroy(array[i].gameObject);
                }
            }
        }
        
        private static Dictionary<string, string>[] CollectEntityDictionaries()
        {
            return CollectEntities().Select(entity => entity.ToAspectDictionary()).ToArray();
        }
        
        public static void Serialize(string filename)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            using (var stream = File.Create(Path.Combine(Application.persistentDataPath, filename)))
            {
                formatter.Serialize(stream, CollectEntityDictionaries());
            }
        }

        public static void DeSerialize(string filename)
        {
            if (!Application.isPlaying)
            {
                return;
            }

            if (!File.Exists(Path.Combine(Application.persistentDataPath, filename)))
            {
                return;
            }

            IFormatter formatter = new BinaryFormatter();
            // The binder limits the types the stream may name to strings and
            // System.Collections.Generic containers of them.
            formatter.Binder = new SaveDataBinder();

            using (var stream = File.Open(Path.Combine(Application.persistentDataPath, filename), FileMode.Open))
            {
                var result = formatter.Deserialize(stream) as Dictionary<string, string>[];
                // A file whose root is not a dictionary array throws here, before ClearEntities
                // runs, so the current scene is left untouched.
                if (result == null)
                {
                    throw new SerializationException($"unable to open file: {filename}");
                }

                ClearEntities();

                // Only the surviving remainOnLoad entities are cached up front; saved dictionaries
                // without a card find them here by id.
                entityCache = new Dictionary<Guid, Eidolon>();
                var entities = CollectEntities();
                foreach (var entity in entities)
                {
                    if (entity.remainOnLoad)
                    {
                        entityCache.Add(entity.Identifier(), entity);
                    }
                }

                // Three separate loops are needed. A parent can appear after its child in the
                // array, so reparenting waits until every entity is cached, and local transforms
                // are applied only after reparenting.
                foreach (var d in result)
                {
                    DictionaryToEntityFirstPass(d);
                }

                foreach (var d in result)
                {
                    DictionaryToEntitySecondPass(d);
                }

                foreach (var d in result)
                {
                    DictionaryToEntityThirdPass(d);
                }
            }
        }

        private sealed class SaveDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException($"unexpected type in save file: {typeName}");
                }
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Example: Dictionary<string, string>[] passes as an array of Dictionary`2, a
                // core-library generic in System.Collections.Generic whose arguments are both
                // string; List<int> fails because int is not string.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }
                if (type == typeof(string))
                {
                    return true;
                }
                if (!type.IsGenericType || type.Assembly != typeof(string).Assembly || type.Namespace != "System.Collections.Generic")
                {
                    return false;
                }
                return type.GetGenericArguments().All(IsAllowed);
            }
        }
        
        private static IEntityBank[] CollectEntityBanks()
        {
            // Banks are taken from all loaded BaseCardBank objects and kept only if they implement
            // IEntityBank.
            var array = Resources.FindObjectsOfTypeAll<BaseCardBank>();
            var result = array.Where(bank => bank is IEntityBank).Cast<IEntityBank>().ToArray();

            Debug.Log($"found {result.Length} entity banks");
            return result;
        }

        private static IEntityBank[] _entityBanks;

        private static IEntityBank[] EntityBanks
        {
            get
            {
                // The banks are collected on first use and reused for the rest of the session.
                if (_entityBanks == null)
                {
                    _entityBanks = CollectEntityBanks();
                }

                return _entityBanks;
            }
        }

        private static EntityCard GetEntityCard(string deck, string card)
        {
            // Banks are tried in order. The first one that returns ends the search, and one that
            // throws UnknownCardException is skipped; null means no bank answered.
            foreach (var bank in EntityBanks)
            {
                try
                {
                    return bank.GetEntityCard(deck, card);
                }
                catch (UnknownCardException)
                {
                    continue;
                }
            }

            return null;
        }

        private static void DictionaryToEntityFirstPass(Dictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            // A dictionary that names a card and deck describes a recreated entity: its prefab is
            // instantiated and the new object takes the saved id and active state.
            if (dictionary.ContainsKey("card") && dictionary.ContainsKey("deck"))
            {
                var cardName = dictionary["card"];
                var deckName = dictionary["deck"];

                var entityCard = GetEntityCard(deckName, cardName);

                if (entityCard == null)
                {
                    throw new SerializationException($"Unable to find card {cardName} in deck {deckName}");
                }

                var go = UnityEngine.Object.Instantiate(entityCard.prefab);
                var entity = go.GetComponent<Eidolon>();

                entity.FromAspectDictionaryFirstPass(dictionary);

                // Add throws ArgumentException if this id is already cached, for example when two
                // saved dictionaries share an id.
                entityCache.Add(entity.Identifier(), entity);
            }
            else
            {
                // Without a card, the entity must already be a cached remainOnLoad object; a
                // missing id or an unknown GUID is logged and skipped rather than thrown.
                try
                {
                    var entity = entityCache[new Guid(dictionary["id"])];
                    entity.FromAspectDictionaryFirstPass(dictionary);
                }
                catch (KeyNotFoundException)
                {
                    if (dictionary.ContainsKey("id"))
                        Debug.LogError($"{dictionary["id"]} not found in entity cache");
                    else
                    {
                        Debug.LogError($"DictionaryToEntityFirstPass, dictionary has no id");
                    }
                }
            }
        }

        private static void DictionaryToEntitySecondPass(Dictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }
            // An entity missing from the cache was logged by the first pass and is skipped.
            if (entityCache.TryGetValue(new Guid(dictionary["id"]), out var entity))
            {
                entity.FromAspectDictionarySecondPass(dictionary);
            }
        }

        private static void DictionaryToEntityThirdPass(Dictionary<string, string> dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            // Final pass: writes local position, rotation and scale now that parents are set.
            if (entityCache.TryGetValue(new Guid(dictionary["id"]), out var entity))
            {
                entity.FromAspectDictionary(dictionary);
            }
        }

        private static SurrogateSelector _surrogateSelector;
        
        public static string SerializeObject(object o)
        {
            // A null argument throws on GetType; a type not marked serializable returns null
            // instead.
            var t = o.GetType();
            if (!t.IsSerializable)
            {
                return null;
            }

            using (var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.SurrogateSelector = GetSelector();

                bf.Serialize(ms, o);
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static object DeserializeObject(string str)
        {
            var b = Convert.FromBase64String(str);

            using (var ms = new MemoryStream(b))
            {
                var bf = new BinaryFormatter();
                bf.SurrogateSelector = GetSelector();
                return bf.Deserialize(ms);
            }
        }

        private static SurrogateSelector GetSelector()
        {
            if (_surrogateSelector != null)
            {
                return _surrogateSelector;
            }
            
            // Every class in every loaded assembly that implements IUnitySerializationSurrogate is
            // created with its parameterless constructor and registered for its Target in all
            // streaming contexts. The selector is built once and reused.
            var surrogates = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(t => t.GetTypes())
                .Where(t => t.IsClass && t.GetInterfaces().Contains(typeof(IUnitySerializationSurrogate)));

            var selector = new SurrogateSelector();
            foreach (var t in surrogates)
            {
                var surrogate = (IUnitySerializationSurrogate)Activator.CreateInstance(t);
                selector.AddSurrogate(
                    surrogate.Target,
                    new StreamingContext(StreamingContextStates.All),
                    surrogate);
            }
            _surrogateSelector = selector;

            return selector;
        }
    }
}
