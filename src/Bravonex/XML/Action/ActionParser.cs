using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Helper;
using UnityEngine;

namespace Bravonex.XML.Action
{
    /// <summary>
    /// Base action.
    /// </summary>
    public class BaseAction
    {
        string name;
        Func<float, float> easing;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.XML.Action.BaseAction"/> class.
        /// </summary>
        /// <param name="e">Element.</param>
        /// <exception cref="System.Exception">Easing type is invalid.</exception>
        public BaseAction(XElement e)
        {
            // The name must pass the strict-name check, which rejects names wrapped in double
            // underscores.
            name = e.AttributeStrictString("name");
            // Easing defaults to linear; parabolic takes start and end gradients, defaulting to 2
            // and 0.
            switch (e.AttributeString("easing_type", "linear"))
            {
                case "linear":
                    easing = EasingBuilder.Linear();
                    break;
                case "parabolic":
                    easing = EasingBuilder.Parabolic(e.AttributeFloat("grad_start", 2.0f), e.AttributeFloat("grad_end", 0.0f));
                    break;
                case "upward_convex":
                    // Gives 0 at both ends and 1 at t 0.5, so the value returns to the start by
                    // the end.
                    easing = t => 4.0f * t * (1.0f - t);
                    break;
                default:
                    // An unknown easing type throws without a message.
                    throw new Exception();
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Gets the easing.
        /// </summary>
        /// <value>The easing.</value>
        public Func<float, float> Easing
        {
            get
            {
                return easing;
            }
        }

        /// <summary>
        /// Reserve the specified image and table.
        /// </summary>
        /// <param name="manager">Image manager.</param>
        /// <param name="table">Read-only table for constant value.</param>
        public virtual void Reserve(IImageManager manager, Class.ConstantValueTable table)
        {

        }

        /// <summary>
        /// Loading (or unloading) the specified image and table.
        /// </summary>
        /// <param name="isForward">If set to <c>true</c> the method is for forward process.</param>
        /// <param name="isPlaying">If set to <c>true</c> the process is at end of counting.</param>
        /// <param name="manager">Image manager.</param>
        /// <param name="table">Read-only table for constant value.</param>
        public virtual void Load(bool isForward, bool isPlaying, IImageManager manager, Class.ConstantValueTable table)
        {
            
        }
    }

    internal static class ActionFactory
    {
        /// <summary>
        /// Create the specified node.
        /// </summary>
        /// <returns>The create.</returns>
        /// <param name="e">Node.</param>
        static ActionInterface CreateAction(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "show":
                    return new Show(e);
                case "hide":
                    return new Hide(e);
                case "move":
                    return new Move(e);
                case "enlarge":
                    return new Enlarge(e);
                case "rotate":
                    return new Rotate(e);
                case "tint":
                    return new Tint(e);
                case "wave":
                    return new Wave(e);
                case "quake":
                    return new Quake(e);
                // XML comment nodes and unknown element names give null, and Create filters those
                // out.
                case "#comment":
                    return null;
                default:
                    Debug.LogWarning("Unknown action:" + e.Name.LocalName);
                    return null;
            }
        }

        /// <summary>
        /// Create the specified list.
        /// </summary>
        /// <param name="list">List.</param>
        public static IEnumerable<ActionInterface> Create(IEnumerable<XElement> list)
        {
            // Lazy; each enumeration parses the elements again and builds new action objects.
            return list.Select(e => CreateAction(e)).Where(action => action != null);
        }
    }
}
