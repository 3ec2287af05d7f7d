// The map scenes, registered by path as the build settings list them.
namespace Launcher
{
    public static class MapScenes
    {
        public const string Hub = "Assets/Scenes/map_hub.unity";

        public static void Register() { }
    }
}
