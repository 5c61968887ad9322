/*
 * Loads another XML file of preprocess elements and evaluates them into the same table. Eval
 * returns as soon as the load is requested. onFinish is reported through a Synchronize after the
 * loaded file's elements have been evaluated.
 */
using Bravonex;
using Bravonex.Asset;
using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.Lib.Asset;
using System;
using System.Xml.Linq;
namespace Bravonex.XML.PreProcess
{
    public class Include : IPreProcess
    {
        string src;
        bool encrypted;

        public Include(XElement e)
        {
            this.src = e.AttributeNNString("src");
            this.encrypted = e.AttributeBool("encrypted", false);
        }

        public void Eval(ConstantValueTable table, string remoteRoot, System.Action onFinish)
        {
            var asset = CreateStreamXML.New(remoteRoot, this.src, this.encrypted);
            var factory = BravonexAssetCache.Instance.CreateFactoryByStrategy(asset);
            var instance = factory.Create();
            // The loaded instance is released first, and only the xml passed to the callback is
            // used after that.
            instance.AddLoadCallback(xml =>
            {
                instance.Release();
                var preProcesses = PreProcessParser.Parse(xml);
                var synchro = new Synchronize();
                // Each nested preprocess gets its own completion callback from start.Add(). Nested
                // includes resolve against the same remoteRoot.
                using (var start = synchro.Start())
                {
                    foreach (var pp in preProcesses)
                    {
                        pp.Eval(table, remoteRoot, start.Add());
                    }
                }

                // onFinish is attached only after the using block has registered every nested
                // callback.
                synchro.AddCallback(onFinish);
            });
        }
    }
}
