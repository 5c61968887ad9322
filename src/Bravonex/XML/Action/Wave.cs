/*
 * Sways a sprite's position offset under a key along a sine wave scaled to world units, resetting
 * the offset to zero when the counter ends.
 */
using System;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Class;
using ObjectModel;
using UnityEngine;


namespace Bravonex.XML.Action{
/**
 * アクションアニメーション:波
 */
public class Wave:BaseAction,ActionInterface{
    string  key;
    Vector2 amplitude;
    float   frequency;
    public Wave(XElement e):base(e){
	key       = e.AttributeStrictString("key","__wave__");
	amplitude = new Vector2(e.AttributeFloat("x",0),e.AttributeFloat("y",0));
	amplitude = Utility.NormalToWorldScale(amplitude);
	frequency = e.AttributeFloat("frequency");
    }
    /// <summary>
    /// Eval's forward step does nothing, so skipping ahead leaves no lasting offset.
    /// </summary>
    IEventCounter Start(SpriteInterface layer){
	Vector2 defaultPosition;
	var func = layer.Variables.AddPosition(key,out defaultPosition);
	var counter = new UpdateCounter();
	counter.CallUpdate = (t)=>{
	    // Uses the counter's elapsed time, not the eased t; with frequency 2 a full swing takes
	    // 0.5 of counter time.
	    func(amplitude*Mathf.Sin(2*Mathf.PI*frequency*counter.Counter));
	};
	counter.CallBack = ()=>{
	    func(Vector2.zero);
	};
	return counter;
    }

    public StepEval Eval(Record.Sprite current,IImageManager manager,ConstantValueTable table){
	return new StepEval{
	    play = Start,
	    forward = (layer)=>{}
	};
    }
}
}
