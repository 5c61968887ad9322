/*
 * Places an animated sprite inside message text. It reports zero size and cannot be split, so
 * MessageAllocator places it at its preferred position when one is given, or else at the pen
 * without advancing it. Populate creates a wait-anime prefab, starts an animation instance
 * loading, and returns an UpdateCounter whose callback makes the image visible; frames are
 * attached only when the load callback fires.
 */
using Bravonex.Helper;
using ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex.Class
{
    public class AnimeMessage : IMessageAction, IMessageComponentArray
    {
        AnimeSprite animeSprite;
        ITextPosition position;

        public AnimeMessage(AnimeSprite animeSprite, ITextPosition position)
        {
            this.animeSprite = animeSprite;
            this.position = position;
        }

        public bool Ignore { get { return true; } }

        public bool ForceBreak { get { return false; } }

        public bool IndentOpen { get { return false; } }

        public bool IndentClose { get { return false; } }

        /// <summary>
        /// The setter discards its value, so this component always reports DisabledSplit as true.
        /// </summary>
        public bool DisabledSplit { get { return true; } set { } }

        public ITextPosition PreferencePosition { get { return position; } }

        public float ShowDurationRatio { get { return 1; } }

        public void ClearCache() { }

        public IEnumerable<float> GetWidthList()
        {
            // One zero width, since new float[1] holds a single default element.
            return new float[1];
        }

        public float GetWidth()
        {
            return 0;
        }

        public float GetHeight()
        {
            return 0;
        }

        public PairOfIMessageComponentArrays SplitArray(int index)
        {
            // MessageAllocator does not reach this, because it returns earlier for components
            // whose DisabledSplit is true.
            throw new NotSupportedException();
        }

        public ActionBehaviour Populate(GameObject parent, Vector2 position, float duration, int groupId)
        {
            var anime = Prefab<BravonexTextAnime>.Create("Wait anime", parent, position);
            // Each call creates a new instance, which ends up either owned by the prefab or
            // released.
            var instance = animeSprite.AnimeFactory.Create();
            var counter = new UpdateCounter();
            instance.AddLoadCallback(sprites =>
            {
                // Frame i takes its duration from Durations[i], so Durations needs at least as
                // many entries as sprites loaded.
                var frames = sprites.Select((s, i) => new BravonexTextAnime.SpriteFrame()
                {
                    sprite = s,
                    duration = animeSprite.Durations[i]
                });
                // If the prefab was destroyed before loading finished, Unity's overloaded null
                // check makes anime compare as null, and the loaded instance is released here.
                if (anime != null)
                {
                    anime.SpriteFrames = frames.ToArray();
                    anime.instance = instance;
                }
                else
                {
                    instance.Release();
                }
            });

            counter.AddCallBack(() => anime.ImageVisible = true);
            return counter;
        }

        public void PopulateImmediate(GameObject parent, Vector2 position, int groupId)
        {
            Populate(parent, position, 0, groupId).Skip();
        }
    }
}
