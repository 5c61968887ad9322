/*
 * Multiplies all children as integers after coercing each one through IIntType, so children 3,
 * true and 4 give 12. With no children Aggregate throws, and products past the int range wrap
 * unless checked arithmetic is enabled.
 */
using System;
using System.Xml.Linq;
using System.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class Mul : Token{
    Token [] tokens;
    public Mul(XElement e, XSystem system){
      tokens = e.Elements().Select(e1 => Parser.Parse(e1, system)).ToArray();
    }
    public Object Eval(){
      var tokenValues = tokens.Select(t => t.Eval() as IIntType).ToArray();
      if(tokenValues.Any(x => x == null))
        throw new InvalidArgument();
      var value = tokenValues.Select(x => x.ToInt()).Aggregate((a, b) => a * b);
      return new IntType(value);
    }
  }
}
