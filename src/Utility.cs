using UnityEngine;
using Bravonex.Helper;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;

public class Utility {
  public static float PixelsToUnits = 100.0f;
  // ============================== PROPERTIES ================================ //
  public static string MainLayerName = "__main__";
  public static string MainThreadName = "__main__";
  public static string MainWindowName = "__main_window__";
  public static Color?   DialogScreenColor = null;

  // =============================== METHODS ================================== //
  /// <summary>
  /// 子オブジェクトを削除
  /// </summary>
  public static void DestroyChildren(GameObject parent) {
    // Destruction in Unity is deferred to the end of the frame, so enumerating the children while
    // destroying them keeps working.
    foreach(Transform child in parent.transform) {
      BravonexBehaviour.Destroy(child.gameObject);
    }
  }

  public static void DestroyFamily(GameObject parent) {
    DestroyChildren(parent);
    // The children are destroyed before this null check, so a null parent still throws in
    // DestroyChildren.
    if(parent != null) {
      UnityEngine.Object.Destroy(parent);
    }
  }

  /// <summary>
  /// Rectの和を取る
  /// </summary>
  public static Rect? SetSum(IEnumerable<Rect> _rects) {
    // Returns the bounding box of every rectangle, or null for an empty sequence.
    var rects = _rects.ToList();
    if(rects.Count > 0) {
      var v = rects[0];
      foreach(var rt in rects) {
        if(rt.xMin < v.xMin) {
          v.xMin = rt.xMin;
        }
        if(rt.yMin < v.yMin) {
          v.yMin = rt.yMin;
        }
        if(rt.xMax > v.xMax) {
          v.xMax = rt.xMax;
        }
        if(rt.yMax > v.yMax) {
          v.yMax = rt.yMax;
        }
      }
      return v;
    }
    return null;
  }

  /// <summary>
  /// Widens the rectangle until it is symmetric about the origin, for example xMin -1 and xMax 3
  /// give x from -3 to 3.
  /// </summary>
  public static Rect CeilRect(Rect r) {
    float x = Mathf.Max(-r.xMin, r.xMax);
    float y = Mathf.Max(-r.yMin, r.yMax);
    return new Rect(-x, -y, x * 2.0f, y * 2.0f);
  }

  /// <summary>
  /// Smallest power of two at or above x, for example 100 gives 128; values of x at or below zero
  /// give no sensible result.
  /// </summary>
  public static int Ceil2Pow(float x) {
    return (int)Mathf.Pow(2.0f, Mathf.Ceil(Mathf.Log(x, 2.0f)));
  }

  public static Color? GetRGBColor(string colorCode) {
    if(!string.IsNullOrEmpty(colorCode) && Regex.IsMatch(colorCode, "^#[a-fA-F0-9]{6}$")) {
      Func<int, byte> tonum = (int i)=>Convert.ToByte(colorCode.Substring(i, 2), 16);
      // "#RRGGBB" with full alpha, for example "#FF8000" gives 255, 128, 0, 255.
      return new Color32(tonum(1), tonum(3), tonum(5), 255);
    }
    return null;
  }

  public static Color? GetARGBColor(string colorCode) {
    if(!string.IsNullOrEmpty(colorCode) && Regex.IsMatch(colorCode, "^#[a-fA-F0-9]{8}$")) {
      Func<int, byte> tonum = (int i)=>Convert.ToByte(colorCode.Substring(i, 2), 16);
      // "#AARRGGBB" puts alpha first, so the first pair goes to the last component.
      return new Color32(tonum(3), tonum(5), tonum(7), tonum(1));
    }
    return null;
  }

  public static Color GetColor(string colorCode) {
    var rgb = GetRGBColor(colorCode);
    if(rgb != null) return rgb.Value;
    var argb = GetARGBColor(colorCode);
    if(argb != null) return argb.Value;
    Debug.LogError("Invalid color code:" + colorCode);
    return Color.black;
  }

  public static Rect RectScale(Rect r, Vector2 v) {
    return new Rect(r.x * v.x, r.y * v.y, r.width * v.x, r.height * v.y);
  }

  public static Vector2 RoundVector(Vector2 vec) {
    Vector2 retVec;
    retVec.x = Mathf.Round(vec.x);
    retVec.y = Mathf.Round(vec.y);
    return retVec;
  }

  public static Vector3 RoundVector(Vector3 vec) {
    Vector3 retVec;
    retVec.x = Mathf.Round(vec.x);
    retVec.y = Mathf.Round(vec.y);
    retVec.z = Mathf.Round(vec.z);
    return retVec;
  }

  /// <summary>
  /// 画面内の位置(単位pixel)をUnity世界の位置に変換
  /// </summary>
  public static Vector2 NormalToWorldScale(Vector2 x) {
    // Pixels are scaled to world units and y is flipped, because pixel y grows downward and world
    // y grows upward.
    var retvec = x / PixelsToUnits;
    retvec.y = -retvec.y;
    return retvec;
  }

  /// <summary>
  /// Unity世界の位置を画面内の位置(単位pixel)に変換
  /// </summary>
  public static Vector2 WorldScaleToNormal(Vector2 x) {
    x.y = -x.y;
    return x * PixelsToUnits;
  }

  /// <summary>
  /// 画面内の位置(単位pixel)をUnityの位置に変換
  /// </summary>
  /// <param name="x">位置</param>
  /// <param name="resolution">画面サイズ(単位pixel)</param>
  /// <returns>Unityの位置</returns>
  public static Vector2 NormalToUnityScale(Vector2 x, Vector2 resolution) {
    // Maps a pixel offset to the range -1 to 1 from the centre, for example x 480 on a width of
    // 960 gives 1.
    var d = new Vector2(x.x / resolution.x, -x.y / resolution.y);
    return d * 2.0f;
  }

  // ================================  ParseMethods ============================= //
  public static FontStyle ParseStyle(string str) {
    switch(str) {
    case "normal":
      return FontStyle.Normal;
    case "bold":
      return FontStyle.Bold;
    case "italic":
      return FontStyle.Italic;
    case "italic bold":
      return FontStyle.BoldAndItalic;
    default:
      throw new UnityException("undefined font style:" + str);
    }
  }

  public static FontEffect ParseFontEffect(string str) {
    switch(str) {
    case "normal":
      return FontEffect.normal;
    case "border":
      return FontEffect.border;
    case "shadow":
      return FontEffect.shadow;
    default:
      throw new Exception("Invalid character effect:" + str);
    }
  }

  public static TextAnchor ParseAnchor(string str) {
    switch(str) {
    case "left":
      return TextAnchor.UpperLeft;
    case "center":
      return TextAnchor.UpperCenter;
    case "right":
      return TextAnchor.UpperRight;
    default:
      throw new Exception("Unknown anchor position:" + str);
    }
  }

  public static string CutExtname(string path) {
    int index1 = path.LastIndexOf("/");
    int index2 = path.LastIndexOf(".");
    // A dot only counts as an extension when it comes after the last slash, so "a.b/c" keeps its
    // whole path.
    if(index2 >= Mathf.Max(index1, 0)) {
      return path.Substring(0, index2);
    }
    return path;
  }

  public static string dataPath {
    get {
      return Application.dataPath;
    }
  }

  /// <summary>
  /// Determines whether this string looks like a standard name following the scripting standard
  /// </summary>
  public static bool IsStrictString(string str) {
    // Only letters, digits and underscores pass, and names wrapped in double underscores are
    // rejected.
    return str == null || (Regex.IsMatch(str, @"^[0-9a-zA-Z_]*$") && !Regex.IsMatch(str, @"^__.*__$"));
  }

  /// <summary>
  /// Fits the size into the screen keeping its aspect ratio
  /// </summary>
  public static Vector2 ScreenFitSize(Vector2 size, out float ratio) {
    Vector2 fitSize = default(Vector2);
    // A size wider than the screen's aspect is fitted to the width, otherwise to the height; it is
    // never enlarged, so ratio is at most 1.
    if(size.x * Screen.height > size.y * Screen.width) {
      fitSize.x = Mathf.Min(size.x, Screen.width);
      ratio = fitSize.x / size.x;
      fitSize.y = Mathf.Round(size.y * ratio);
    } else {
      fitSize.y = Mathf.Min(size.y, Screen.height);
      ratio = fitSize.y / size.y;
      fitSize.x = Mathf.Round(size.x * ratio);
    }
    return fitSize;
  }
}
