// Part of the UnityEngine stand-in: empty namespaces that BugSpawner.cs names.
namespace TMPro { }
namespace UnityEngine.UI { }
namespace UnityEngine.SceneManagement { }
