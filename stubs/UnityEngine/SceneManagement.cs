// Stand-in for Unity's UnityEngine.SceneManagement: the scripts only name it in a using line.
namespace UnityEngine.SceneManagement { }
