using UnityEngine;

namespace Bravonex.Scenario
{
    /// <summary>
    /// Options.
    /// </summary>
    public class Option
    {
        string text;
        bool enabled;
        System.Action call;

        /// <summary>
        /// Initializes a new instance of the <see cref="Bravonex.Scenario.Option"/> class.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="enabled">If set to <c>true</c> enabled.</param>
        /// <param name="call">Call.</param>
        public Option(string text, bool enabled, System.Action call)
        {
            this.text = text;
            this.enabled = enabled;
            this.call = call;
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            get
            {
                return text;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Bravonex.Scenario.Option"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                return enabled;
            }
        }

        /// <summary>
        /// Call this instance.
        /// </summary>
        public void Call()
        {
            // A disabled option is still invoked; picking it only logs an error.
            if (enabled == false)
            {
                Debug.LogError("You chose disabled select:" + text);
            }
            // Throws if the option was built with a null action.
            call.Invoke();
        }
    }   
}
