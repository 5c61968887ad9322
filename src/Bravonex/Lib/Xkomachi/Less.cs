/*
 * Integer less-than on the first two children, ignoring any extra children. Bools and nils also
 * pass the IIntType check, so false < true holds as 0 < 1; any other value throws InvalidArgument.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class Less : Token{
    Token left;
    Token right;
    public Less(XElement e, XSystem system){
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
        var result = li.ToInt() < ri.ToInt();
        return new BoolType(result);
      }
      throw new InvalidArgument();
    }
  }
}
