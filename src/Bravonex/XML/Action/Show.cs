/*
 * Shows an image on a sprite, taken either from a named image in the constant table or from the
 * action's single child element. Reserve and Load resolve the same image ahead of play, and Eval's
 * forward step records it on the layer without playing.
 */
using System;
using System.Linq;
using Bravonex;
using Bravonex.Helper;
using Bravonex.Class;
using System.Xml.Linq;

using UnityEngine;
namespace Bravonex.XML.Action{
/**
 * アクションアニメーション:表示
 */
public class Show:BaseAction,ActionInterface{
    string imageName;
    XElement xImage;
    public Show(XElement e):base(e){
	imageName = e.AttributeStrictString("image");
	// Without an image attribute there must be exactly one child element; SingleOrDefault throws
	// on more than one, and none throws here.
	if(imageName == null){
	    xImage = e.Elements().SingleOrDefault();
	    if(xImage == null)
		throw new Exception("Image is not assigned on show action.");
	}
    }


    ObjectModel.ImageInterface GetImage(IImageManager manager,ConstantValueTable table){
	// A named image is looked up on first use and then cached in xImage, so later calls skip the
	// table.
	if(imageName != null && xImage == null){
	    xImage = table.FindImage(imageName);
	    if(xImage == null)
		throw new Exception("Undefined image " + imageName);
	}
	var image = ObjectModel.ImageFactory.Create(xImage,manager);
	if(image == null)
	    throw new Exception("Undefined image");
	return image;
    }

    public override void Reserve(IImageManager manager,ConstantValueTable table){
	GetImage(manager,table).Reserve();
    }
    public override void Load(bool isForward,bool isPlaying,IImageManager manager,ConstantValueTable table){
	// Loading is skipped while playing.
	if(!isPlaying)GetImage(manager,table).Load();
    }

    public StepEval Eval(Record.Sprite current,IImageManager manager,ConstantValueTable table){
	return new StepEval{
	    play    = (s)=>s.Show(GetImage(manager,table)),
	    forward = (l)=>l.Image = xImage ?? table.FindImage(imageName)
	};
    }
}
}
