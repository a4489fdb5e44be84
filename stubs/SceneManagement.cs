// Stand-in for UnityEngine.SceneManagement: only the active scene's name, which the host sets.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string name) => active = new Scene { name = name };
    }
}
