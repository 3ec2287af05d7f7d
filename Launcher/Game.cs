// The Unity player's part: registers the scenes (0: the bootstrap scene, 1: the main scene, and the map
// scenes by path) and the prefabs, then loads scene 0 as the player does, so that AutoLoad brings up the main
// scene. The tests start the game through this same code.
using System;
using System.IO;
using UnityEngine;

namespace Launcher
{
    public static class Game
    {
        public static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string DefaultDataPath => Path.Combine(AppContext.BaseDirectory, "ATLYSS_Data");

        public static void Start(string dataPath)
        {
            EngineHost.Start(dataPath, ResourcesFolder);
            // the project's collision matrix: sight cones and push colliders ("Ignore Raycast") are no targets of hitboxes and
            // projectiles, and a creep's hitbox meets a player once, at its body, not again at its trigger collider
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Default"));
            Physics.IgnoreLayerCollision(LayerMask.NameToLayer("CreepObject"), LayerMask.NameToLayer("Player_TriggerCollider"));
            Prefabs.Build();
            RaceModels.Register();
            EngineHost.RegisterScene(0, "Assets/Scenes/bootstrap.unity", BuildBootstrap);
            EngineHost.RegisterScene(1, "Assets/Scenes/main.unity", MainScene.Build);
            MapScenes.Register();
            EngineHost.LoadFirstScene();
        }

        static void BuildBootstrap() => Blanks.Set(new GameObject("_autoLoad").AddComponent<AutoLoad>(), "isBootStrapScene", true);
    }
}
