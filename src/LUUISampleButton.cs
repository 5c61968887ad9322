/*
 * A MonoBehaviour with empty Awake and Start hooks and one private coroutine helper.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LUUISampleButton : MonoBehaviour {

	// Use this for initialization
	void Awake () {
	}
	
    /// <summary>
    /// Checks the condition once per frame and runs the action on the first frame it returns false.
    /// </summary>
    IEnumerator DelayedActionWithCondition(System.Func<bool> delayConditionGetter, System.Action action)
    {
        while (delayConditionGetter() == true)
        {
            yield return null;
        }
        action();
    }
	
	void Start () {
	}

}
