/*
 * Persistent singleton that drives Serializer with one save file name. It pauses time during each
 * save or load and can load once when the next scene finishes loading.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ZalneLia.SerialEssence
{
    public class SaveLoadBehavior : MonoBehaviour
    {
        private static object _syncRoot = new object();
        public static volatile SaveLoadBehavior shared;

        public bool shouldAutoload;

        public string saveName = "save.dat";

        private void Awake()
        {
            lock (_syncRoot)
            {
                // The first instance wins and survives scene changes; a later instance destroys
                // only its own component, not its GameObject.
                if (shared == null)
                {
                    shared = this;
                    DontDestroyOnLoad(this);
                }
                else
                {
                    Destroy(this);
                }
            }
        }

        void Start()
        {
            SceneManager.sceneLoaded += SceneManagerOnSceneLoaded;
        }

        private void SceneManagerOnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            if (shouldAutoload)
            {
                // The flag is cleared before loading, so later scene loads do not reload the save.
                shouldAutoload = false;
                Load();
            }
        }

        public void Save()
        {
            float timeScale = Time.timeScale;
            Time.timeScale = 0;
            Serializer.Serialize(saveName);
            Time.timeScale = timeScale;
        }

        public void Load()
        {
            Time.timeScale = 0;
            try
            {
                Serializer.DeSerialize(saveName);
            }
            finally
            {
                // Load always sets the time scale back to 1, while Save restores whatever value
                // was there before.
                Time.timeScale = 1;
            }
        }

        public bool HasSave()
        {
            var filePath = Path.Combine(Application.persistentDataPath, saveName);
            return File.Exists(filePath);
        }
    }
}
