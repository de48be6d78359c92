// Stand-in for the engine namespaces UnityEngine.Audio and UnityEngine.Analytics: imported by the game, nothing in them is used.
namespace UnityEngine.Audio { internal class AudioNamespace { } }

namespace UnityEngine.Analytics { internal class AnalyticsNamespace { } }
