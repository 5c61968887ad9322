/*
 * Tests the data layer from inline XML: the Xkomachi expression evaluator with its global and
 * local variable tables, VarTable change callbacks and serialization, a save state written and
 * read back, and the define blocks of an index filling a ConstantValueTable. No host or frames are
 * involved, and each test builds its own objects.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Bravonex.Class;
using Bravonex.Lib.Xkomachi;
using Bravonex.Record;
using Bravonex.XML.PreProcess;
using UnityEngine;
using Xunit;

public class DataLayerTests
{
	/// <summary>
	/// Parses one element into an expression tree and evaluates it against the system's tables.
	/// </summary>
	static Bravonex.Lib.Xkomachi.Object Eval(XSystem system, string xml)
	{
		return system.Parse(XElement.Parse(xml)).Eval();
	}

	[Fact]
	public void XkomachiEvaluatesIntoItsOwnTables()
	{
		var global = new VarTable();
		var local = new VarTable();
		var system = new XSystem(global, local);

		// store writes to the local table and write to the global one: a becomes 2 + 3 * 4 = 14,
		// and g becomes the negated load of a, -14.
		Eval(system, "<store name='a'><plus><int value='2'/><mul><int value='3'/><int value='4'/></mul></plus></store>");
		Eval(system, "<write name='g'><neg><load name='a'/></neg></write>");
		Assert.Equal(14, ((IIntType)local.at("a")).ToInt());
		Assert.Equal(-14, ((IIntType)global.at("g")).ToInt());
		// g lives only in the global table, so the local lookup throws.
		Assert.Throws<NoValueOnTable>(() => local.at("g"));

		// g < a is -14 < 14, which is true; a == 0 is false, so not gives true and or gives true,
		// and the whole and is therefore true.
		var cond = "<and><less><read name='g'/><load name='a'/></less><or><bool value='false'/><not><equal><load name='a'/><int value='0'/></equal></not></or></and>";
		Assert.True(((IBoolType)Eval(system, cond)).ToBool());
		// An unknown name reads as nil: 0 and false.
		Assert.True(((IBoolType)Eval(system, "<equal><load name='none'/><bool value='false'/></equal>")).ToBool());
	}

	[Fact]
	public void XkomachiEvaluatesEachOperandOnce()
	{
		var local = new VarTable();
		var system = new XSystem(new VarTable(), local);
		// Each evaluation of step adds one to n.
		var step = "<store name='n'><plus><load name='n'/><int value='1'/></plus></store>";

		// n starts unknown and reads as 0. plus and mul give 1 and 2, then or and and each compare
		// 0 with the new n (3, then 4), and a final n of 4 shows that no operand ran twice.
		Assert.Equal(1, ((IIntType)Eval(system, "<plus>" + step + "<int value='0'/></plus>")).ToInt());
		Assert.Equal(2, ((IIntType)Eval(system, "<mul>" + step + "<int value='1'/></mul>")).ToInt());
		Assert.True(((IBoolType)Eval(system, "<or><less><int value='0'/>" + step + "</less></or>")).ToBool());
		Assert.True(((IBoolType)Eval(system, "<and><less><int value='0'/>" + step + "</less></and>")).ToBool());
		Assert.Equal(4, ((IIntType)local.at("n")).ToInt());
	}

	[Fact]
	public void XkomachiRejectsUnknownTagsAndBadArguments()
	{
		var system = new XSystem(new VarTable(), new VarTable());
		// Parse already rejects all four before any evaluation: an unknown tag, an int that is not
		// a number, a bool with no value and a store with no name.
		Assert.Throws<Exception>(() => system.Parse(XElement.Parse("<minus/>")));
		Assert.Throws<InvalidFormatValueInt>(() => system.Parse(XElement.Parse("<plus><int value='x'/></plus>")));
		Assert.Throws<NoValueBool>(() => system.Parse(XElement.Parse("<bool/>")));
		Assert.Throws<NoNameStore>(() => system.Parse(XElement.Parse("<store><int value='1'/></store>")));
	}

	[Fact]
	public void VarTableRoundTripsAndReportsChanges()
	{
		var table = new VarTable();
		string changed = null;
		// The callback gets the name last changed, so after two assignments it holds b.
		table.AddValueChangedCallback(name => changed = name);
		table["n"] = new IntType(-7);
		table["b"] = new BoolType(true);
		Assert.Equal("b", changed);

		// Each copy, whether built from bytes or from XML, must give back both values with their
		// types.
		foreach(var copy in new[] { new VarTable(table.ToBytes()), new VarTable(table.ToXML()) })
		{
			Assert.Equal(-7, ((IIntType)copy.at("n")).ToInt());
			Assert.True(((IBoolType)copy.at("b")).ToBool());
		}
	}

	[Fact]
	public void SaveWithStateRoundTripsThroughXml()
	{
		var state = new State();
		var sprite = new Bravonex.Record.Sprite("hero", 2);
		sprite.AddPosition(new Vector2(10, -20));
		sprite.AddScale("zoom", new Vector2(2, 2));
		sprite.AddRotate(new Vector3(0, 0, 45));
		sprite.AddBlend(new Color(1, 0, 0, 1));
		var layer = new Layer("front");
		layer.Add(sprite);
		layer.AddEffect(new Rain { Key = "__rain__", Color = Color.white });
		state.MainSet.Add(layer);
		state.MainSet.Window = new Bravonex.Record.Window { Style = "default" };
		state.Sounds.Add(new Sound("__bgm__", "bgm/a.ogg", BravonexSoundPlayer.Type.bgm, 0.5f));
		state.LocalValues["x"] = new IntType(3);

		// Writing the loaded save again must yield the same XML text, so nothing is lost or
		// reordered on the way through.
		var xml = new Save(new Point("sc", "s1", 4), state).Write().ToString();
		var loaded = new Save(XElement.Parse(xml));
		var again = new Save(loaded.Point, loaded.Parse()).Write().ToString();

		Assert.Equal(xml, again);
		Assert.Equal(4, loaded.Point.ContentId);
		Assert.Equal(2, loaded.Parse().MainSet.List().Count);
	}

	[Fact]
	public void IndexDefinesFillTheirTables()
	{
		var table = new ConstantValueTable(null);
		// The resolution feeds the window style: x 640 and y 600 become 640 - 1280/2 = 0 and 720/2
		// - 600 = -240.
		table.Resolution = new Vector2(1280, 720);
		Action<string> define = xml => new Define(XElement.Parse(xml)).Eval(table, "http://127.0.0.1/", null);

		define("<define type='script'><scenario id='sc'><script id='s1' src='xml/s1.xml'/></scenario></define>");
		define("<define type='style'><text key='t' color='#ff0000'/><charset key='c' font='Fonts/f' size='20'/>"
			+ "<window key='default' x='640' y='600'><message width='900'/></window></define>");
		define("<define type='image'><background key='bg' src='bg.png'/><object name='hero'><image key='smile'/></object></define>");
		define("<define type='expression'><expression key='yes'><bool value='true'/></expression></define>");

		// The colour #ff0000 reads as Color.red.
		Assert.Equal(Color.red, table.FindTextStyle("t").Color);
		Assert.Equal(20, table.FindCharStyle("c").Size);
		Assert.Equal(new Vector2(0, -240), table.FindWindowStyle("default").Position);
		Assert.Equal("bg.png", table.FindImage("bg").Attribute("src").Value);
		// An image inside an object is found by its key together with the object's name.
		Assert.NotNull(table.FindImage("smile", "hero"));
		Assert.Equal("bool", table.FindExpression("yes").Name.LocalName);

		// A script id already used in another scenario throws, as do a repeated background key and
		// a repeated charset key; a sound define throws as well.
		Assert.Throws<Exception>(() => define("<define type='script'><scenario id='sc2'><script id='s1' src='x'/></scenario></define>"));
		Assert.Throws<Exception>(() => define("<define type='image'><background key='bg' src='x'/></define>"));
		Assert.Throws<Exception>(() => define("<define type='style'><charset key='c' font='f' size='1'/></define>"));
		Assert.Throws<Exception>(() => define("<define type='sound'/>"));
	}
}
