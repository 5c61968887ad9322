using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  /// <summary>
  /// Arithmetic negation of the first child only. Bools are coerced first, so true gives -1 and
  /// false gives 0; any other value throws InvalidArgument.
  /// </summary>
  public class Neg : Token{
    Token value;
    public Neg(XElement e, XSystem system){
      value = Parser.Parse(e.Elements().First(), system);
    }
    public Object Eval(){
      var v = value.Eval();
      var i = v as IIntType;
      if(i != null){
        var result = -i.ToInt();
        return new IntType(result);
      }
      throw new InvalidArgument();
    }
  }
}
