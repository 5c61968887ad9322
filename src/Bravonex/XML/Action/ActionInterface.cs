/*
 * Image action contract: Reserve, Load told direction and playing state, and Eval of a sprite to a
 * StepEval, each given an image manager and constant table.
 */
using System;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Record;
using UnityEngine;

namespace Bravonex.XML.Action {
    public interface ActionInterface {
        void Reserve(IImageManager manager, ConstantValueTable table);
        void Load(bool isForward, bool isPlaying, IImageManager manager, ConstantValueTable table);
        StepEval Eval(Bravonex.Record.Sprite current, IImageManager manager, ConstantValueTable table);
    }
}
