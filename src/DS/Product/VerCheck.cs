using DS.Unity;
using FairyGUI;
using UnityEngine;

namespace DS.Product {
    /// <summary>
    /// The scene's start: shows the version package and starts the game.
    /// </summary>
    public class VerCheck : MonoBehaviour {
        public static VerCheck Instance;

        void Awake() {
            Instance = this;
        }

        void Start() {
            UIPackage.AddPackage("base/ui/Logo");
            GameApplication.Instance.StartGame();
        }

        /// <summary>
        /// Clears the loaded resources and starts the game again.
        /// </summary>
        public void ResetGame() {
            ResourcesManager.DestroyAll();
            GameApplication.Instance.StartGame();
        }
    }
}
