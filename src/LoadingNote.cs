/*
 * Holds loading-screen tips in a resource asset, which is loaded on first access to Instant and
 * kept after that.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Assets/Resources/LoadingNote", menuName = "GameConfigs/Base/LoadingNote", order = 1)]
public class LoadingNote : ScriptableObject {
    public string[] Notes;
    
   private static LoadingNote _instant;
   public static LoadingNote Instant {
       get {
           // If the asset is missing, the load is tried again on every access.
           if (_instant == null) {
               _instant = Resources.Load<LoadingNote>("LoadingNote");
           }

           return _instant;
       }
   }
}
