/*
 * Named variable table backed by a dictionary and saved as XML, where each child element of the
 * root holds one int or bool with a name attribute. A table can be built empty, from an element,
 * from XML text or from UTF-16 bytes, and ToXML, ToString and ToBytes produce those forms again.
 * Indexer reads return a NilType for unknown names while at throws, and every indexer write passes
 * the variable name to the registered change callbacks.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Bravonex.Lib.Xkomachi{
  public class NoValueOnTable:Exception{}
  public class VarTable{
    Dictionary<string, Object> table;
    public VarTable(){
      table = new Dictionary<string, Object>();
    }
    /// <summary>
    /// Load assigns the dictionary itself, so nothing needs to be set up before it here.
    /// </summary>
    public VarTable(XElement e){
      Load(e);
    }
    public VarTable(string str){
      var x = XDocument.Parse(str);
      Load(x.Root);
    }
    public VarTable(byte [] bytes){
      // Encoding.Unicode is UTF-16 little-endian, which matches the bytes ToBytes produces.
      var str = System.Text.Encoding.Unicode.GetString(bytes, 0, bytes.Length);
      var x = XDocument.Parse(str);
      Load(x.Root);
    }

    public void Load(XElement e){
      // Replaces the whole table. A child without a name throws, a tag other than int or bool
      // throws from Parser.Value, and a repeated name makes ToDictionary throw ArgumentException.
      table = e.Elements().Select(elem => {
        var attr = elem.Attribute("name");
        if(attr == null){
          throw new Exception();
        }
        var name = attr.Value;
        // Each loaded name is written to the Unity console.
        Debug.Log(name);
        var value = Parser.Value(elem);
        return new {name = name, value = value};
      }).ToDictionary(pair => pair.name, pair => pair.value);
    }

    public VarTable Clone(){
      // Copies the values through an XML round trip, so nil entries are dropped, while the clone
      // shares the same callback delegate.
      return new VarTable(ToXML()){
          valueChangeCallback = valueChangeCallback
      };
    }

    public Object this[string name]{
      get {
        Object result;
        if(table.TryGetValue(name, out result)){
          return result;
        } else {
          // Each missing read returns a new NilType, and nothing is added to the table.
          return new NilType();
        }
      }
      set {
        table[name] = value;
        if(valueChangeCallback != null){
          valueChangeCallback(name);
        }
      }
    }

    public Object at(string name){
      Object result;
      if(table.TryGetValue(name, out result)){
        return result;
      } else{
        throw new NoValueOnTable();
      }
    }

    private Action<string> valueChangeCallback;

    /// <summary>
    /// Delegates are combined, so every registered callback runs, in the order added, on each
    /// write.
    /// </summary>
    public void AddValueChangedCallback(Action<string> callback){
      if(valueChangeCallback == null){
        valueChangeCallback = callback;
      } else {
        this.valueChangeCallback += callback;
      }
    }

    public XElement ToXML(){
      var root = new XElement(typeof(VarTable).Name);
      foreach(var elem in table){
        root.Add(elem.Value.ToXML(elem.Key));
      }
      return root;
    }
    public override string ToString(){
      // The declaration names utf-16 to match the Encoding.Unicode bytes from ToBytes, and
      // formatting is disabled so no whitespace is added to the text.
      var xdoc = new XDocument(
          new XDeclaration("1.0", "utf-16", "yes"),
          ToXML());
      var writer = new System.IO.StringWriter();
      xdoc.Save(writer, SaveOptions.DisableFormatting);
      return writer.ToString();
    }

    public byte [] ToBytes(){
      return System.Text.Encoding.Unicode.GetBytes(ToString());
    }
  }
}
