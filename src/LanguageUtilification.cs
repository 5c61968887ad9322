/*
 * Contracts for turning a SystemLanguage into a language key and reading or saving it.
 */
using UnityEngine;

//
// SystemLanguageを言語識別子へ変換する
//

public interface ILanguageConvertible {
    string ConvertToLanguageKey(SystemLanguage language);
}

//
// 現在の言語識別子を読み書きする
//
public interface ILanguagePrefsStrategy {
    string ReadPrefs();
    void SetPrefs (string key);
}
