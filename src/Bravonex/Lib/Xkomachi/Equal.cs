/*
 * Compares the first two child elements and ignores any after them; fewer than two makes the
 * constructor throw on indexing. IntType, BoolType and NilType all implement IIntType, so the
 * integer branch handles all three: true equals an int 1, and a nil equals 0.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class Equal : Token{
    Token left;
    Token right;
    public Equal(XElement e, XSystem system){
      var tmp = e.Elements().Take(2).ToArray();
      left = Parser.Parse(tmp[0], system);
      right = Parser.Parse(tmp[1], system);
    }
    public Object Eval(){
      var l = left.Eval();
      var r = right.Eval();
      var li = l as IIntType;
      var ri = r as IIntType;
      if(li != null && ri != null){
        var result = li.ToInt() == ri.ToInt();
        return new BoolType(result);
      }
      // Reached only by values that implement IBoolType but not IIntType.
      var lb = l as IBoolType;
      var rb = r as IBoolType;
      if(lb != null && rb != null){
        var result = lb.ToBool() == rb.ToBool();
        return new BoolType(result);
      }
      throw new InvalidArgument();
    }
  }
}
