/*
 * BravonexSoundPlayer keeps one child object per sound, named after the sound with slashes turned
 * into underscores. It finds, adds, stops and rebuilds those children from records, and copies a
 * per-type volume preference into each one. Load destroys children that match no record, creates
 * the missing ones through an asset factory, and then resets each sound's count and volume.
 * BravonexVoicePlayer plays one voice clip at a time on its own AudioSource. Play loads the clip
 * and starts it once loaded, which enables Update; Update fires the finish callback when the
 * source stops and then disables itself.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Bravonex;
using Bravonex.Helper;
using Bravonex.Record;
using Bravonex.Lib.Asset;

/// <summary>
/// サウンド再生・管理を行う
/// </summary>
public class BravonexSoundPlayer : BravonexBehaviour, Prefabable
{
	/// <summary>
	/// フォルダの種類
	/// </summary>
	public enum Type
	{
		sound,	// 効果音
		bgm,	// ＢＧＭ
	}

	/// <summary>
	/// Awake fills this with 1.0 for both types. AddSound, AddBGM and UpdatePreference index it
	/// directly, so they rely on Awake having run first.
	/// </summary>
	private Dictionary<Type, float> volumePreferences;

	// id用意
	private string SerializeName(string str)
	{
		// Transform name lookup treats a slash as a path separator, so "se/click" is stored as
		// "se_click". As a result, names that differ only by '/' versus '_' share one child.
		return str.Replace('/', '_');
	}

	/// <summary>
	/// サウンド一覧
	/// </summary>
	public IEnumerable<BravonexSound> Sounds {
		get {
			// This only walks direct children, whereas Stop, StopAll and Load use
			// GetComponentsInChildren and so reach deeper descendants too.
			return transform.Cast< Transform >().Select( t => t.GetComponent< BravonexSound >()).Where( s => s != null );
		}
	}
	/// <summary>
	///  サウンドを探す
	/// </summary>
	public BravonexSound FindSound( string name ) {
		Transform cTransform = transform.FindChild(SerializeName(name));

		return cTransform != null ? cTransform.GetComponent<BravonexSound>() : null;
	}
	/// <summary>
	///  効果音を追加
	/// </summary>
	public BravonexSound AddSound( string _name, string src, AssetFactory<AudioClip> _audio ) {
		
		// The current preference is copied at creation; later changes arrive through
		// UpdatePreference.
		BravonexSound cSound = Prefab<BravonexSound>.Create(SerializeName(_name), gameObject);
		
		cSound.Name = _name;
		cSound.Type = Type.sound;
		cSound.VolumePreference = volumePreferences[ Type.sound ];
		cSound.SetAudio( src, _audio.Create() );

		return cSound;
	}
	/// <summary>
	/// ＢＧＭを追加
	/// </summary>
	public BravonexSound AddBGM( string _name, string src, float loopStart, float loopEnd, AssetFactory<AudioClip> _audio )
	{
		
		BravonexBGM cSound = Prefab< BravonexBGM >.Create( SerializeName( _name ), gameObject );

		cSound.Name = _name;
		cSound.Type = Type.bgm;
		cSound.LoopStart = loopStart;
		cSound.LoopEnd = loopEnd;
		cSound.VolumePreference = volumePreferences[ Type.bgm ];
		cSound.SetAudio( src, _audio.Create() );

		return cSound;
	}
	/// <summary>
	/// 名前指定でサウンド停止。
	/// </summary>
	public void Stop( string name, float duration )
	{
		// This matches on the unserialized Name, and every match is stopped and destroyed over the
		// given duration.
		IEnumerable< BravonexSound > list = GetComponentsInChildren< BravonexSound >().Where( s => s.Name == name );
	
		foreach( BravonexSound sound in list ) {
			sound.StopAndDestroy( duration );
		}
	}
	/// <summary>
	/// すべてのサウンド停止。
	/// </summary>
	public void StopAll( float duration ) {
		foreach( BravonexSound sound in GetComponentsInChildren< BravonexSound >() ) {
			sound.StopAndDestroy( duration );
		}
	}
	/// <summary>
	/// サウンドの情報をもとに内容を構築します
	/// </summary>
	public void Load( List< Sound > records )
	{
		List< BravonexSound > sounds = new List< BravonexSound >();

		// 必要ないものは削除
		foreach( BravonexSound sound in GetComponentsInChildren< BravonexSound >() ) {
			// A child survives only if some record refers to the identical resource; survivors are
			// reused in the record pass below.
			if( !records.Exists( rec => sound.IsIdenticalResource( rec ) ) ) {
				Destroy( sound.gameObject );
			} else {
				sounds.Add( sound );
			}
		}
		
		// レコードを回す
		foreach( Sound rec in records ) {
			BravonexSound element = sounds.FirstOrDefault( sound => sound.IsIdenticalResource( rec ) );
			if( element == null ) {
				// A factory is built only for records with no surviving child.
				AssetFactory< AudioClip > _factory = BravonexAssetCache.Instance.CreateFactoryByStrategy< AudioClip >( Bravonex.Asset.CreateAudio.New( Manager.RemoteRoot, rec.Src ) );
				switch( rec.Type ) {
				case Type.sound:
					element = AddSound( rec.Name, rec.Src, _factory );
					break;
				case Type.bgm:
					element = AddBGM( rec.Name, rec.Src, rec.LoopStart, rec.LoopEnd, _factory );
					break;
				}
			}

			// Every record's sound, whether reused or new, gets a count of -1 and its volume
			// applied with no fade.
			element.SetCount( -1 );
			element.ChangeVolume( rec.Volume, 0.0f );
		}
	}
	/// <summary>
	/// パラメータの更新
	/// </summary>
	private void UpdatePreference()
	{
		foreach( BravonexSound sound in GetComponentsInChildren< BravonexSound >() ) {
			sound.VolumePreference = volumePreferences[ sound.Type ];
		}
	}
	/// <summary>
	/// SEの最大音量の取得
	/// </summary>
	public float GetVolume( Type type ) {
		float volume;
		// TryGetValue leaves volume at 0 for a missing type, but Awake adds both types.
		volumePreferences.TryGetValue( type, out volume );
		return volume;
	}
	/// <summary>
	/// SEの音量の設定
	/// </summary>
	public void SetVolume( Type type, float volume )
	{
		if( volumePreferences.ContainsKey( type ) ) {
			volumePreferences[ type ] = volume;
		} else {
			volumePreferences.Add( type, volume );
		}

		// This pushes the new value to every child sound, looked up by that sound's own Type.
		UpdatePreference();
	}

	private void Awake() {
		volumePreferences = new Dictionary<Type,float>();
		volumePreferences.Add( Type.sound, 1.0f );
		volumePreferences.Add( Type.bgm, 1.0f );
	}
	#region Prefabable implementation
	public void OnCreate ()
	{
	}
	#endregion
}

/// <summary>
/// チャット用のプレイヤー。
/// </summary>
[ RequireComponent( typeof( BravonexAutoPlayer ) ) ]
[ RequireComponent( typeof( AudioSource ) ) ]
public class BravonexVoicePlayer : BravonexBehaviour, Prefabable
{
	public bool isContinuous;

	BravonexAutoPlayer autoPlayer;
	Callback onFinishCallback;

	/// <summary>
	/// The preference multiplies defaultVolume, which is the AudioSource volume captured in Awake.
	/// </summary>
	float volume;	// 最大ボリューム
	float defaultVolume;
	bool skipping;

	public BravonexAutoPlayer AutoPlayer {
		get {
			return autoPlayer;
		}
	}

	AssetInstance< AudioClip > instance;

	public float VolumePreference {
		get {
			return volume;
		}
		set {
			volume = value;

			// For example, a preference of 0.5 with a default of 0.8 gives a source volume of 0.4.
			GetComponent< AudioSource >().volume = volume * defaultVolume;
		}
	}

	/// <summary>
	/// Stopping the voice here fires its pending finish callback, and disabling the component
	/// pauses Update until StopSkip.
	/// </summary>
	public void StartSkip()
	{
		skipping = true;
		StopVoice();

		// 更新をストップする
		enabled = false;
	}

	public void StopSkip()
	{
		// 更新を開始する
		enabled = true;	
		
		skipping = false;
	}

	public void Play( string filePath, Action onReady, Action onFinish )
	{
		// スキップ中は再生しない
		if( filePath == null || skipping ) {
			onReady.Call();
			onFinish.Call();
			return;
		}

		// 再生中だったら止める
		AudioSource audio = GetComponent< AudioSource >();
		if( audio.isPlaying ) {
			StopVoice();
		}

		// This is assigned after StopVoice, so the old voice's callback is the one fired there.
		onFinishCallback = new Callback( onFinish );

		IAssetStrategy< AudioClip > assetAudio = Bravonex.Asset.CreateAudio.New( Manager.RemoteRoot, filePath );
		AssetFactory< AudioClip > factory = BravonexAssetCache.Instance.CreateFactoryByStrategy< AudioClip >( assetAudio );

		// 前のインスタンス開放
		if( instance != null ) {
			// Each Play releases the previous asset before holding the new one.
			instance.Release();
		}
		instance = factory.Create();
		// Playback, enabling Update and onReady all wait until the clip has loaded.
		instance.AddLoadCallback( clip => {
			audio.clip = clip;
			audio.Play();

			// 更新を開始する
			enabled = true;

			onReady.Call();
		} );
	}

	public void Stop()
	{
		// 固定時は停止しない
		if( !isContinuous && GetComponent< AudioSource >().isPlaying ) {
			StopVoice();
		}
	}
	void StopVoice()
	{
		GetComponent< AudioSource >().Stop();
		
		if( instance != null ) {
			instance.Release();
		}
		instance = null;

		if( onFinishCallback != null ) {
			onFinishCallback.Call();
		}
	}
	#region Prefabable implementation
	public void OnCreate ()
	{
		autoPlayer = GetComponent< BravonexAutoPlayer >();
		GetComponent< AudioSource >().playOnAwake = false;
		
			// 停止中は更新しない
		enabled = false;

		skipping = false;
	}
	#endregion

	void Awake()
	{
		defaultVolume = GetComponent<AudioSource>().volume;
	}

	void Update()
	{
		// 再生中は更新しない
		if( !GetComponent< AudioSource >().isPlaying ) {
			if( onFinishCallback != null ) {
				onFinishCallback.Call();
			}
			onFinishCallback = null;
			enabled = false;
		}
	}
	void OnDestroy()
	{
		if( instance != null ) {
			instance.Release();
		}
	}
}
