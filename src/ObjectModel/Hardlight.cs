/*
 * Reuses Softlight's blending, swapping in the hardlight shader, cached in its own static field,
 * and its own identifier.
 */
using UnityEngine;
using System.Xml.Linq;
using Bravonex;
using Bravonex.Helper;

namespace ObjectModel{
public class Hardlight:Softlight{
    static Shader shader=null;
    public Hardlight(XElement e):base(e){}
    override protected Shader GetShader(){
	if(shader == null){
	    shader = Shader.Find("Bravonex/Blend/Hardlight");
	}
	return shader;
    }
    override protected string _Identifier{get{return "Hardlight";}}
}
}
