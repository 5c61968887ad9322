/*
 * Builds screen effects from XML and plays them as counters on the main canvas: grayscale and
 * pixelation through screen materials, and three shakes that move the camera, move the screen or
 * scale it. The factory picks one effect from a list of elements by tag name. Each effect's Eval
 * gives empty forward and backward steps and a play delegate that builds a counter whose front,
 * update and end callbacks drive the change and then restore the screen.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;
using ObjectModel;
using UnityEngine.UI;

namespace Bravonex.XML.Effect{

using Helper;

public class EffectBase{
    string name;
    public EffectBase(XElement e){
	name = e.AttributeStrictString("name");
    }
    public string Name{get{return name;}}
    public virtual void Reserve(){}
    /// <summary>
    /// With nothing to load, the finish callback runs at once.
    /// </summary>
    public virtual void Load(System.Action onFinish){
	onFinish.Call();
    }
}

static class EffectFactory{
    static EffectInterface Create(XElement e){
	switch(e.Name.LocalName){
	case "quake"     :return new Quake     (e);
	case "quake2"    :return new Quake2    (e);
	case "quake3"    :return new Quake3    (e);
	case "nnblur"    :return new NNBlur    (e);
	case "grayscale" :return new Grayscale (e);
	case "#comment"  :return null;
	default          :Debug.LogWarning("Unknown effect:" + e.Name.LocalName);
	    return null;

	}
    }
    public static EffectInterface Create(IEnumerable<XElement> list){
	// Single throws unless exactly one element yields an effect; unknown tags log a warning and
	// count as none.
	return list.Select(e =>Create(e)).Single(ef=>ef!=null);
    }
}

/**
 * エフェクト:グレイスケール化
 * 画像を白黒に変換する
 */
public class Grayscale:EffectBase,EffectInterface{
    float level;
    public Grayscale(XElement e):base(e){
	level = e.AttributeFloat("level",1);
    }
    ICounter Start(NovelManager manager){
	var counter = new UpdateCounter();

	{
	    //マテリアルを取得
	    var mat = manager.MainCanvas.Screen.material;
	    //マテリアルが無ければ作る
	    if(mat == null || mat.shader.name != "Bravonex/Effect/Grayscale"){
		mat = new Material(Shader.Find("Bravonex/Effect/Grayscale"));
		manager.MainCanvas.Screen.material = mat;
	    }

	    //元の比率
	    float startLevel = mat.GetFloat("_Level");

	    counter.CallFront = ()=>{};

	    counter.CallUpdate = (t)=>{
		if(mat != null)
		    mat.SetFloat("_Level",startLevel*(1-t) + level*t);
	    };

	    counter.CallBack = ()=>{
		if(mat != null){
		    mat.SetFloat("_Level",level);//念の為
		    //0.0にしているなら削除する
		    if(level<=0){
			manager.MainCanvas.Screen.material = null;//デフォ
			GameObject.Destroy(mat);//今のやつを消す
		    }
		}
	    };

	}
	return counter;
    }

    public StepEval Eval(){
	return new StepEval{
	    forward  = ()=>{},
	    backward = ()=>{},
	    play = Start
	};

    }
}

/**
 * エフェクト:ニアレストネイバー法ブラー
 * 画像を特定のピクセル数単位(ドット絵)にする
 */
public class NNBlur:EffectBase,EffectInterface{
    float pivotX;
    float pivotY;
    float sample;
    public NNBlur(XElement e):base(e){
	pivotX   = e.AttributeFloat("pivotx",0);
	// The Y pivot is flipped, so an attribute of 0.2 becomes 0.8.
	pivotY   = 1- e.AttributeFloat("pivoty",0);
	sample   = e.AttributeFloat("sample",0);
    }

    ICounter Start(NovelManager manager){
	var counter = new UpdateCounter();
	{
	    var nativeGui = manager.MainCanvas.Screen;
	    //マテリアルを取得
	    var mat = nativeGui.material;

	    //マテリアルが無ければ作る
	    if(mat == null || mat.shader.name != "Bravonex/Effect/NNBlur"){
		mat = new Material(Shader.Find("Bravonex/Effect/NNBlur"));
		nativeGui.material = mat;
	    }

	    //元のサイズ
	    float startSample = mat.GetFloat("_Sample");
	    mat.SetVector("_Size"  ,manager.NormalResolution);
	    mat.SetVector("_Pivot" ,new Vector2(pivotX,pivotY));

	    // The blended sample is squared before it goes to the shader: from 0.5 toward 1, t=0.5
	    // gives 0.75 and sends 0.5625.
	    Func<float,float> assign = (x)=>x*x;

	    counter.CallFront = ()=>{
		//PointモードにしないとNNになってくれない
		manager.MainCanvas.Screen.mainTexture.filterMode = FilterMode.Point;
	    };
	    counter.CallUpdate = (t)=>{
		if(mat != null)
		    mat.SetFloat("_Sample",assign(startSample*(1-t) + sample*t));
	    };

	    counter.CallBack = ()=>{
		manager.MainCanvas.Screen.mainTexture.filterMode = FilterMode.Bilinear;
		if(mat != null){
		    mat.SetFloat("_Sample",assign(sample));//念の為代入したげる
		    //1.0にしているなら削除する
		    if(sample >= 1){
			manager.MainCanvas.Screen.material = null;//デフォに戻るよ
			GameObject.Destroy(mat);//今のやつを削除
		    }
		}
	    };
	}

	return counter;
    }

    public StepEval Eval(){
	return new StepEval{
	    forward  = ()=>{},
	    backward = ()=>{},
	    play = Start
	};

    }
}
/**
 * エフェクト:地震I
 * 画像を揺らす
 */
public class Quake:EffectBase,EffectInterface{
    float amp;
    float freq;
    float range;
    public Quake(XElement e):base(e){
	amp   = e.AttributeFloat("amplitude",6);
	range = e.AttributeFloat("range",90) * Mathf.Deg2Rad;
	freq  = e.AttributeFloat("frequency",1);
    }
    ICounter Start(NovelManager manager){

	var unitCounter = new UpdateCounter();
	var counter = new RepeatCounter(unitCounter);

	{
	    // Each leg lasts half a period, so frequency 1 gives legs of 0.5.
	    unitCounter.Duration = 0.5f / freq;

	    var rad = UnityEngine.Random.Range(-Mathf.PI,Mathf.PI);//ランダムな位置から
	    var startFrom = Vector2.zero;
	    var goTo      = Vector2.zero;

	    var camTransform = manager.MainCanvas.Camera.transform;

	    //初期化
	    unitCounter.CallFront = ()=>{
		startFrom = goTo;//前回の位置
		// Each leg heads roughly back the other way, turned by up to half of range either side;
		// the default 90 degrees gives up to 45.
		rad += Mathf.PI - range*(UnityEngine.Random.value-0.5f);//ランダムに方向を変えて
		goTo = amp * new Vector2(Mathf.Cos(rad),Mathf.Sin(rad));
	    };

	    //アップデート
	    unitCounter.CallUpdate = (t)=>{
		// Each leg starts where the last one ended, and the first starts from zero.
		camTransform.AssignPosition(Vector2.Lerp(startFrom,goTo,t));
	    };
	    //最後
	    counter.AddCallBack(()=>{
		//元の場所に戻す
		//位置を初期化
		camTransform.AssignPosition(Vector2.zero);
	    });
	}
	return counter;
    }

    public StepEval Eval(){
	return new StepEval{
	    forward  = ()=>{},
	    backward = ()=>{},
	    play     = Start
	};
    }
}
/**
 * エフェクト：地震II
 * 画像を揺らす
 */
public class Quake2:EffectBase,EffectInterface{
    Vector2 amp;
    float freq;
    bool discrete;
    public Quake2(XElement e):base(e){
	amp      = new Vector2(e.AttributeFloat("x",1),e.AttributeFloat("y",1));
	freq     = e.AttributeFloat("frequency",1);
	discrete = e.AttributeBool("discrete",true);
    }
    ICounter Start(NovelManager manager){

	var unitCounter = new UpdateCounter();
	var counter = new RepeatCounter(unitCounter);

	{
	    // The repeated unit lasts one period, so frequency 2 gives units of 0.5.
	    unitCounter.Duration = 1.0f / freq;

	    //スクリーン
	    var screenTransform = manager.MainCanvas.Screen.transform;
	    // The screen's position at Start is where it returns when the counter ends.
	    Vector2 defaultPosition = screenTransform.localPosition;

	    if(discrete){
		unitCounter.CallFront = ()=>{
		    // Four uniform values summed less 2 lie in -2 to 2, so halving gives -1 to 1, most
		    // often near 0, times amp per axis.
		    float dx = (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value - 2)*0.5f;
		    float dy = (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value - 2)*0.5f;
		    // In discrete mode the screen jumps once per unit and holds still until the next.
		    screenTransform.AssignPosition(Vector2.Scale(amp,new Vector2(dx,dy)) + defaultPosition);
		};
		unitCounter.CallUpdate = (t)=>{
		};
		counter.AddCallBack(()=>{
		    screenTransform.AssignPosition(defaultPosition);
		});
	    }else{
		Vector2 startFrom = Vector2.zero;
		Vector2 goTo = Vector2.zero;
		unitCounter.CallFront = ()=>{
		    float dx = (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value - 2)*0.5f;
		    float dy = (UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value - 2)*0.5f;
		    startFrom = goTo;
		    goTo      = Vector2.Scale(amp,new Vector2(dx,dy)) + defaultPosition;
		};

		// In continuous mode each unit slides from the previous target to the new one.
		unitCounter.CallUpdate = (t)=>{
		    screenTransform.AssignPosition(Vector2.Lerp(startFrom,goTo,t));
		};
		counter.AddCallBack(()=>{
		    screenTransform.AssignPosition(defaultPosition);
		});
	    }
	}
	return counter;
    }

    public StepEval Eval(){
	return new StepEval{
	    forward  = ()=>{},
	    backward = ()=>{},
	    play     = Start
	};
    }
}

/**
 * エフェクト：地震III
 * 画像を揺らす
 */
public class Quake3:EffectBase,EffectInterface{
    Vector2 amp;
    float freq;
    public Quake3(XElement e):base(e){
	amp  = new Vector2(e.AttributeFloat("x",1),e.AttributeFloat("y",1));
	freq = e.AttributeFloat("frequency",1);
    }
    ICounter Start(NovelManager manager){

	var unitCounter = new UpdateCounter();
	var counter = new RepeatCounter(unitCounter);

	{
	    unitCounter.Duration = 1.0f / freq;

	    //スクリーン
	    var camera = manager.MainCanvas.Camera;
	    var screenTransform = manager.MainCanvas.Screen.transform;
	    Vector2 defaultScale = screenTransform.localScale;

	    unitCounter.CallFront = ()=>{
		// The rate lies in 0 to 1; the scale becomes amp raised to it, so amp 1 leaves the scale
		// as it was and amp 4 with rate 0.5 doubles it.
		float rate = Mathf.Abs(UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value + UnityEngine.Random.value - 2)*0.5f;
		screenTransform.AssignScale(Vector2.Scale(new Vector2(Mathf.Pow(amp.x,rate),Mathf.Pow(amp.y,rate)),defaultScale));
	    };

	    unitCounter.CallUpdate = (t)=>{
	    };
	    BravonexMotionBlur motionBlur = null;
	    // A motion blur component goes on the camera when the counter is ready and is disabled and
	    // destroyed at the end, before the scale is reset.
	    counter.AddOnReady(()=>{
		motionBlur = camera.gameObject.AddComponent<BravonexMotionBlur>();
		motionBlur.shader = Shader.Find("Hidden/Bravonex/MotionBlur");
	    });
	    counter.AddCallBack(()=>{
		if(motionBlur!=null){
		    motionBlur.enabled = false;
		    GameObject.Destroy(motionBlur);
		}
		screenTransform.AssignScale(defaultScale);
	    });
	}
	return counter;
    }

    public StepEval Eval(){
	return new StepEval{
	    forward  = ()=>{},
	    backward = ()=>{},
	    play     = Start
	};
    }
}
}
