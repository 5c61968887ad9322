using System.Collections.Generic;
using Bravonex.Webview.Story;
using Bravonex.Lib.Extensions;
using Bravonex.Lib.Extensions.Protocol;
using Bravonex.Lib.Extensions.Xml.Linq;
using Bravonex.LinkZip;
using Bravonex.Shader;
using Bravonex.Helper;
using Bravonex.Helper.Global;
using Bravonex.XML.Scenario;
using Bravonex.Lib.IO.XML;
using Bravonex.Lib.Asset;
using Bravonex.Lib.Store;
using Bravonex.Lib.Math;
using Bravonex.Lib.Collection;
using Bravonex.Lib.Caching;
using Bravonex.XML.PreProcess;
using Bravonex.Lib.IO;
using Bravonex.Lib.Parallel;
using Bravonex.Lib.Future.Queue;
using Bravonex.Lib.Entity.Procedure;
using Bravonex.Lib.Entity.Procedure.Preprocess;
using Bravonex.Scenario;
using Bravonex.Class;
using ObjectModel;
using UnityEngine;
using Bravonex.Record;
using Bravonex.SCENARIO;
using Bravonex.Components;
using Bravonex.Lib.Entity.String;
using LanmeTia;
using Bravonex.ProxyPreprocess;

using Header = System.Collections.Generic.KeyValuePair<string, string>;
using BinaryWord =
    System.Collections.Generic.KeyValuePair<string, byte[]>;
using StringWord =
    System.Collections.Generic.KeyValuePair<string, string>;
using LocalizeConf =
    System.Collections.Generic.KeyValuePair<string, Bravonex.LocalizeText>;
