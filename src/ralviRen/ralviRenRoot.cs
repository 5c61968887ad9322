/*
 * Registers its GameObject in Awake as the static UI root, used by ralviRenTouchBlockScreen.Block
 * and by Width and Height. With several instances, the last one to wake wins.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

namespace ralviRen
{
    public class ralviRenRoot : MonoBehaviour
    {
        private static GameObject root;

        public static GameObject Root
        {
            get
            {
                if (root == null)
                {
                    // Thrown until some instance has woken, and again after the registered object
                    // is destroyed, since destroyed Unity objects compare equal to null.
                    throw new UnityException("No ralviRenRoot in hierachy!");
                }
                return root;
            }
        }

        void Awake()
        {
            root = gameObject;
        }
        IEnumerator DelayedActionWithCondition(Func<bool> delayConditionGetter, Action action)
        {
            while(delayConditionGetter() == true)
            {
                yield return null;
            }
            action();
        }

        public static float Height
        {
            get
            {
                // Size of the root RectTransform's rect, in its local units.
                return Root.GetComponent<RectTransform>().rect.height;
            }
        }

        public static float Width
        {
            get
            {
                return Root.GetComponent<RectTransform>().rect.width;
            }
        }
    }
}
