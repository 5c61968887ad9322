using System;
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// A cluster's elements, run in document order:
///   image / fitimage / prefab / fade  create an object and keep it under its "object" name;
///   action                            tweens the named object ("name" is alpha, position or scale);
///   destroy                           removes the named object.
/// Any element's "duration" counts (a bare wait element too): the cluster ends with the longest.
/// </summary>
public partial class OpeningAnimation {
    private IEnumerator ClusterProcess(XNode cluster, bool isSkipMode) {
        float longest = 0f;
        foreach (XElement node in (cluster as XElement).Elements()) {
            currentNode = node;
            string name = node.Attribute("object") == null ? null : node.Attribute("object").Value;
            // A replay in skip mode finds the objects of the first run and reuses them.
            Func<Func<XElement, GameObject>, GameObject> create = creator =>
                animatedObjects.ContainsKey(name) ? animatedObjects[name] : (animatedObjects[name] = creator(node));
            switch (node.Name.LocalName) {
            case "image":
                create(CreateSpriteAndSetTransform);
                break;
            case "fitimage":
                create(CreateFittingImage);
                break;
            case "prefab":
                create(CreateObjectFromPrefab);
                break;
            case "fade":
                create(CreateFadingObject);
                break;
            case "action":
                Action(node, animatedObjects[name], isSkipMode);
                break;
            case "destroy":
                if (animatedObjects.ContainsKey(name)) {
                    Destroy(animatedObjects[name]);
                    animatedObjects.Remove(name);
                }
                break;
            }
            longest = Mathf.Max(longest, ParseFloatAttribute(node, "duration", 0f));
        }
        // Skip mode ends before any yield, as ClickSkip runs it to its first yield only.
        if (!isSkipMode) {
            yield return new WaitForSeconds(longest);
        }
        // A thread cluster's handle has already been replaced by the next cluster's.
        if (currentCluster == cluster) {
            currentCoroutine = null;
        }
    }
}
