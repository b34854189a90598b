/*
 * Static depth-first search for a descendant by name, matching case-insensitively under the
 * current culture. The root is checked first and children follow in index order, so the first
 * pre-order match is returned.
 */
using UnityEngine;

namespace chameleon.sync.controllers.game.actors
{
    public class EffectHelper : MonoBehaviour
    {

        public static Transform FindChildByName(Transform root,string name)
        {
            if (null == root)
            {
                return null;
            }
            if (string.Equals(root.gameObject.name, name, System.StringComparison.CurrentCultureIgnoreCase))
            {
                return root;
            }

            Transform result;
            for (var index = 0; index < root.childCount; index++)
            {
                var child = root.GetChild(index);
                result = FindChildByName(child, name);
                if (null != result)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
