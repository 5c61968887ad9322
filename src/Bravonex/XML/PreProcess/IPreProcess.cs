/*
 * Contract for a resource preprocessing step: Eval takes a constant table and remote root and
 * reports completion through onFinish.
 */
using System;

using Bravonex.Class;
using Bravonex.Helper;
using Bravonex.XML.Action;
using Bravonex.XML.Scenario;

/*
 * namespace内 にpublicで置く必要がある。
 * 
 * このファイルはリソースの前処理で使われる
 * 
 */
namespace Bravonex.XML.PreProcess {
    public interface IPreProcess {
        void Eval(ConstantValueTable table, string remoteRoot, System.Action onFinish);
    }
}
