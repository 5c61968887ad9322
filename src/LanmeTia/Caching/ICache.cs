/*
 * Keyed cache contract with Get, a ulong CacheLimit and Clear.
 */
using System;

using UnityEngine;
using Object = UnityEngine.Object;
namespace LanmeTia.Caching
{
    public interface ICache<TKey, T>
    {
        T Get(TKey tag);
        ulong CacheLimit { get; set; }
        void Clear();
    }


}
