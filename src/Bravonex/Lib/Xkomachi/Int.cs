/*
 * Integer literal token read from the value attribute. Int32.TryParse rejects non-numeric text and
 * text outside the 32-bit range, which raises InvalidFormatValueInt, and Eval wraps the value in a
 * new IntType.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class NoValueInt:Exception{}
  public class InvalidFormatValueInt:Exception{}

  public class Int : Token{
    int value;
    public Int(XElement e){
      var attr = e.Attribute("value");
      if(attr == null)
        throw new NoValueInt();
      if(Int32.TryParse(attr.Value, out int x))
        value = x;
      else
        throw new InvalidFormatValueInt();
    }
    public Object Eval(){
      return new IntType(value);
    }
  }
}
