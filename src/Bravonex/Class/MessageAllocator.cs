/*
 * Lays message components out in a rectangle, line by line, and returns each one's position with a
 * page index. Allocate appends its input to rawList and walks it through AllocateMain, which keeps
 * a pen pointer, a stack of indent offsets and the current line's components across calls, so
 * successive Allocate calls continue one flow, while ReAllocate replays everything from a cleared
 * state. Lines wrap when the pointer reaches the area width, advancing by the tallest component on
 * the line; every maxLines lines pointer.y returns to 0 and line / maxLines moves to the next
 * page.
 */
using Bravonex.Helper;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex.Class
{
    public class MessageAllocator
    {
        /// <summary>
        /// One placement: the component or split part, its position in the area's coordinates, and
        /// its page index.
        /// </summary>
        public struct ComponentPosition
        {
            public Vector2 position;
            public int group;
            public IMessageComponentArray array;
            public ComponentPosition(IMessageComponentArray array, Vector2 position, int group)
            {
                this.position = position;
                this.array = array;
                this.group = group;
            }
        }

        /// <summary>
        /// Height used when a line wraps with nothing in currentLine; it is 0, so such a wrap
        /// leaves pointer.y unchanged.
        /// </summary>
        readonly float defaultLineSpace;

        readonly Rect rootArea;

        /// <summary>
        /// Stack of x offsets relative to the area; the last entry is where wrapped lines start.
        /// </summary>
        List<float> indents;

        /// <summary>
        /// Pen position relative to the area's origin; any x at or past the width makes the next
        /// component wrap first.
        /// </summary>
        Vector2 pointer;

        /// <summary>
        /// Lines completed since Clear; line / maxLines is the page index.
        /// </summary>
        int line;

        /// <summary>
        /// Must not be 0, since line % maxLines and line / maxLines would throw
        /// DivideByZeroException.
        /// </summary>
        int maxLines;

        /// <summary>
        /// rawList keeps every component given to Allocate since the last Clear, for ReAllocate;
        /// currentLine holds what sits on the line being filled.
        /// </summary>
        List<IMessageComponentArray> rawList;
        List<IMessageComponentArray> currentLine;

        public MessageAllocator(Rect area, int maxLines)
        {
            defaultLineSpace = 0;
            rootArea = area;
            indents = new List<float>();
            pointer = Vector2.zero;
            line = 0;
            this.maxLines = maxLines;
            rawList = new List<IMessageComponentArray>();
            currentLine = new List<IMessageComponentArray>();
        }

        Vector2 CurrentPosition
        {
            get
            {
                // pointer.x already starts a wrapped line at the innermost indent.
                return new Vector2(pointer.x + rootArea.x, pointer.y + rootArea.y);
            }
        }

        /// <summary>
        /// Returns placements in input order, continuing from the state left by earlier calls; a
        /// split component yields one placement per part.
        /// </summary>
        public IEnumerable<ComponentPosition> Allocate(IEnumerable<IMessageComponentArray> arrays)
        {
            rawList.AddRange(arrays);
            var resultList = new List<ComponentPosition>();
            foreach (var array in arrays)
            {
                AllocateMain(array, resultList);
            }

            return resultList;
        }

        public IEnumerable<ComponentPosition> ReAllocate()
        {
            // Caches are cleared before the replay so that widths are measured again, for example
            // after a font change, and the replay starts again from the top of the first page.
            var oldRawList = rawList;
            // The list is swapped out before Clear so that Clear's rawList.Clear does not empty
            // the components about to be replayed.
            rawList = new List<IMessageComponentArray>();
            Clear();
            foreach (var arr in oldRawList)
            {
                arr.ClearCache();
            }

            return Allocate(oldRawList);
        }

        /// <summary>
        /// Resets layout state but leaves component caches alone; the next Allocate starts at the
        /// area origin on page 0.
        /// </summary>
        public void Clear()
        {
            rawList.Clear();
            currentLine.Clear();
            indents.Clear();
            pointer = Vector2.zero;
            line = 0;
        }

        /// <summary>
        /// Checks run in a fixed order: indent close, pending wrap, forced break, preferred
        /// position, unsplittable, indent open, other DummyMessage, whole fit, then split with a
        /// recursive call on the remainder.
        /// </summary>
        void AllocateMain(IMessageComponentArray array, List<ComponentPosition> result)
        {
            if (array.IndentClose)
            {
                // Runs before the wrap check, so it applies mid-line; a close with no open indent
                // throws ArgumentOutOfRangeException from RemoveAt(-1).
                indents.RemoveAt(indents.Count - 1);
                return;
            }

            // Wrapping is deferred to the next component, after the previous one left pointer.x at
            // or past the width.
            if (pointer.x >= rootArea.width)
            {
                float maxHeight = defaultLineSpace;

                if (currentLine.Count > 0)
                {
                    // The line advances by its tallest component: with heights 20 and 32,
                    // pointer.y grows by 32.
                    maxHeight = currentLine.Select(a => a.GetHeight()).Max();
                }

                // A wrapped line starts at the innermost indent, or at 0 when there is none.
                pointer.x = indents.Count > 0 ? indents[indents.Count - 1] : 0;

                pointer.y += maxHeight;

                line++;

                if (line % maxLines == 0)
                {
                    pointer.y = 0;
                }

                currentLine.Clear();
            }

            if (array.ForceBreak)
            {
                // Any value past the width forces a wrap at the next component; adding the break
                // to currentLine makes its height count for this line.
                pointer.x = float.MaxValue / 2;
                currentLine.Add(array);
                return;
            }

            if (array.PreferencePosition != null)
            {
                // A preferred position bypasses flow: the pointer does not move and the component
                // stays out of currentLine, so its height does not affect line spacing.
                result.Add(new ComponentPosition(array, array.PreferencePosition.Position(rootArea), line / maxLines));
                return;
            }

            // Unsplittable components stay whole on the current line even if they overflow it, and
            // the overflow wraps the next component.
            if (array.DisabledSplit)
            {
                currentLine.Add(array);
                result.Add(new ComponentPosition(array, CurrentPosition, line / maxLines));
                pointer.x += array.GetWidth();
                return;
            }

            if (array.IndentOpen)
            {
                // The indent is the current x, so wrapped lines start under the point where the
                // indent opened.
                indents.Add(pointer.x);
                return;
            }

            // Other DummyMessage components take no width; a non-ignored one is placed as a marker
            // at the current position.
            if (array is DummyMessage)
            {
                if (!array.Ignore)
                {
                    result.Add(new ComponentPosition(array, CurrentPosition, line / maxLines));
                }

                return;
            }

            // The comparison is strict, so a component ending exactly at the edge goes to the
            // split path.
            if (array.GetWidth() + pointer.x < rootArea.width)
            {
                currentLine.Add(array);
                result.Add(new ComponentPosition(array, CurrentPosition, line / maxLines));
                pointer.x += array.GetWidth();
                return;
            }
            int overCount = 0;
            var widthList = array.GetWidthList().ToArray();
            // overCount ends as the number of widths that fit before the first one that overflows;
            // a line that holds nothing yet keeps at least one, so the remainder always moves on.
            foreach (float width in widthList)
            {
                if (width + pointer.x >= rootArea.width && (overCount > 0 || currentLine.Count > 0))
                {
                    break;
                }
                overCount++;
            }

            // All widths fitted, or the list was empty, so the component stays whole on this line.
            if (overCount >= widthList.Length)
            {
                currentLine.Add(array);
                result.Add(new ComponentPosition(array, CurrentPosition, line / maxLines));
                pointer.x += array.GetWidth();
                return;
            }
            // Example: width 100, pointer.x 70 and widths 10, 25, 40 give 80 and 95 below 100,
            // then 110, so overCount is 2 and the split is at 2.
            var pairOfArrays = array.SplitArray(overCount);
            currentLine.Add(pairOfArrays.First);
            result.Add(new ComponentPosition(pairOfArrays.First, CurrentPosition, line / maxLines));
            // The pointer advances by the width at overCount, the first part and the character that
            // overflows, so the remainder starts a new line.
            pointer.x += widthList[overCount];
            // pointer.x is now at or past the width, so the remainder wraps first and may split
            // again.
            AllocateMain(pairOfArrays.Second, result);
        }


    }
}
