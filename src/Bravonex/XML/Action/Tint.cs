/*
 * Tints a sprite under a key by blending its previous blend colour toward a colour parsed from
 * XML, over the action's easing.
 */
using System;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Class;
using UnityEngine;
namespace Bravonex.XML.Action{
/**
 * アクションアニメーション:色合成
 */
public class Tint:BaseAction,ActionInterface{
    string key;
    Color color;
    public Tint(XElement e):base(e){
	key   = e.AttributeStrictString("key",ActionVariables.DefaultName);
	// A colour that fails to parse stops construction with an exception.
	if(!e.AttributeNNString("color").TryParse(out color))
	    throw new Exception();
    }

    IEventCounter Start(SpriteInterface sprite){
	Color defaultColor;
	var func = sprite.Variables.AddBlend(key,out defaultColor);
	return new UpdateCounter {
	    Easing = Easing,
	    CallUpdate = (t)=>{
		// At t=0 the old colour stays; at t=1 the full parsed colour is applied.
		func(defaultColor*(1-t) + color*t);
	    }
	};
    }
    public StepEval Eval(Record.Sprite current,IImageManager manager,ConstantValueTable table){
	return new StepEval{
	    play = Start,
	    forward = (layer)=>layer.AddBlend(key,color)
	};
    }

}
}
