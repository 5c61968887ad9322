/*
 * Novel reader controller: the NovelManager, scenario and word ids, a temporary click action, and
 * pause and start-reading calls.
 */
using UnityEngine;
using System;
namespace NovelUI {
    public interface INovelController {
        NovelManager Novel { get; }
        string ScenarioID { get; }
        int WordID { get; }

        void SetTemporaryOnClick(Action OnClick);
        void RemoveTemporaryOnClickAction();

        void Pause();
        void StartReading();
    }
}
