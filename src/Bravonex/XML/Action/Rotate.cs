/*
 * Reads a rotation target from XML and animates a sprite's rotation under a key, blending from the
 * angle held before toward the target. Eval also works out the angle the key ends at, so skipping
 * ahead can apply it without playing.
 */
using System;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Class;
using UnityEngine;

namespace Bravonex.XML.Action{
/**
 * アクションアニメーション:回転
 */
public class Rotate:BaseAction,ActionInterface{
    string key;
    Vector3 angle;
    public Rotate(XElement e):base(e){
	key   = e.AttributeStrictString("key",ActionVariables.DefaultName);
	angle.x = e.AttributeFloat("x",0);
	angle.y = e.AttributeFloat("y",0);
	angle.z = e.AttributeFloat("z",0);
    }

    IEventCounter Start(SpriteInterface layer){
	Vector3 defaultAngle;
	// AddRotate hands back the angle held before and a setter; each update passes the setter a
	// blend of that angle and the target, so t=0.5 from 0 toward 90 gives 45.
	var func = layer.Variables.AddRotate(key,out defaultAngle);
	return new UpdateCounter{
	    Easing = Easing,
	    CallUpdate = (t)=>{
		func(defaultAngle*(1-t) + angle*t);
	    }
	};
    }

    public StepEval Eval(Record.Sprite current,IImageManager manager,ConstantValueTable table){
	// A key with no recorded rotation counts as zero; when Easing(1) is 1 this is just angle.
	Vector3 terminalAngle = (current.Rotate(key) ?? Vector2.zero)*(1-Easing(1)) + angle*Easing(1);
	var eval = new StepEval {
	    play  = Start
	};
	// When the easing ends near zero, no forward step is set.
	if(!Mathf.Approximately(Easing(1),0))
	    eval.forward = (l)=>l.AddRotate(key,terminalAngle);
	return eval;
    }
}
}
