/*
 * Offers the text-image members without drawing anything: Show returns a plain timed counter, and
 * the other members do nothing.
 */
using UnityEngine;
using UnityEngine.UI;


using ObjectModel;

using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Lib.Asset;


[RequireComponent(typeof(CanvasRenderer))]
[RequireComponent(typeof(UnityEngine.UI.Image))]
public class BravonexTextImage : BravonexBehaviour, Bravonex.Prefabable {

    public ActionBehaviour Show(float duration) {
        return new UpdateCounter {Duration = duration};
    }

    public void ShowImmediate() {}

    public void SetImage(float width, float height){}

    public void OnCreate() {}
}
