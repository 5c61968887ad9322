/*
 * Boolean literal token built from the value attribute. Boolean.TryParse accepts only true or
 * false, in any letter case, and Eval returns a new BoolType each time.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class NoValueBool:Exception{}
  public class InvalidFormatValueBool:Exception{}

  public class Bool : Token{
    bool value;
    public Bool(XElement e){
      var attr = e.Attribute("value");
      if(attr == null)
        throw new NoValueBool();
      if(Boolean.TryParse(attr.Value, out bool x))
        value = x;
      else
        throw new InvalidFormatValueBool();
    }
    public Object Eval(){
      return new BoolType(value);
    }
  }
}
