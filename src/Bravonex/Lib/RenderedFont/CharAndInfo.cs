/*
 * Pairs a character with its glyph info; both are set only within the assembly.
 */
using UnityEngine;

namespace Bravonex.Lib.RenderedFont
{
  public struct CharAndInfo
  {
    public char ch { get; internal set; }
    internal CharacterInfo _info;
    public CharacterInfo info { get { return _info; } }
  }
}
