/*
 * Runtime value types that tokens return and VarTable stores. Each of the three implements both
 * IIntType and IBoolType, so every value converts either way: an IntType is true when nonzero, a
 * BoolType is 1 or 0, and NilType, which is returned for unset variables, is 0 and false. ToXML
 * writes an int or bool element carrying the value and the variable name, and Parser.Value reads
 * it back through the XElement constructors.
 */
using System;
using System.Xml.Linq;

namespace Bravonex.Lib.Xkomachi{
  public class InvalidArgument:Exception{}
  public class IntType : Object, IIntType, IBoolType{
    private int x;
    public IntType(int x){
      this.x = x;
    }
    public IntType(XElement e){
      var attr = e.Attribute("value");
      if(attr == null)
        throw new NoValueInt();
      if(Int32.TryParse(attr.Value, out int x))
        this.x = x;
      else
        throw new InvalidFormatValueInt();
    }
    public int ToInt(){
      return x;
    }
    public bool ToBool(){
      return x != 0;
    }
    public XElement ToXML(string name){
      return new XElement("int",
          new XAttribute("value", x),
          new XAttribute("name", name));
    }
  }

  public class BoolType : Object, IIntType, IBoolType{
    private bool x;
    public BoolType(bool x){
      this.x = x;
    }
    public BoolType(XElement e){
      var attr = e.Attribute("value");
      if(attr == null)
        throw new NoValueBool();
      if(Boolean.TryParse(attr.Value, out bool x))
        this.x = x;
      else
        throw new InvalidFormatValueBool();
    }
    public int ToInt(){
      return x ? 1 : 0;
    }
    public bool ToBool(){
      return x;
    }
    public XElement ToXML(string name){
      return new XElement("bool",
          new XAttribute("value", x),
          new XAttribute("name", name));
    }
  }

  public class NilType : Object, IIntType, IBoolType{
    public NilType(){
    }
    public int ToInt(){
      return 0;
    }
    public bool ToBool(){
      return false;
    }
    public XElement ToXML(string name){
      // Returning null makes VarTable.ToXML skip nil entries, because XElement.Add ignores null
      // content, so nil entries do not survive a save and reload.
      return null;
    }
  }
}
