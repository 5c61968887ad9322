using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  /// <summary>
  /// Logical negation of the first child only. Ints are coerced first, so 0 gives true and any
  /// nonzero value gives false.
  /// </summary>
  public class Not : Token{
    Token value;
    public Not(XElement e, XSystem system){
      value = Parser.Parse(e.Elements().First(), system);
    }
    public Object Eval(){
      var v = value.Eval();
      var b = v as IBoolType;
      if(b != null){
        var result = !(b.ToBool());
        return new BoolType(result);
      }
      throw new InvalidArgument();
    }
  }
}
