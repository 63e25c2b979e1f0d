/*
 * Plays a UI sound by path through the app's audio manager when the component is enabled, either
 * at once or after a positive delay, and stops it when the component is disabled.
 */
using UnityEngine;

using HonorFore;
using HonorFore.App;
using HonorCore.Misc;
using HonorFore.Audio;




namespace GameLib
{
	public class AudioPlayer : MonoSwitch
	{
		[SerializeField]
		private AudioClip _audioClip;

		[SerializeField]
		[HideInInspector]
		private string _audioPath;

		[SerializeField]
		private float _delayTime;

		[SerializeField]
		private bool _isLoop;

		private AudioManager _audioManager;

		void OnEnable()
		{
			if (_audioManager == null)
			{
				_audioManager = AppMain.Instance.GetManager<AudioManager>();
			}

			if(!string.IsNullOrEmpty(_audioPath))
			{
				if(_delayTime > 0f)
				{
					StartCoroutine(UIUtils.DelayRun(_PlayAudio, _delayTime));
				}
				else
				{
					_PlayAudio();
				}
			}
		}


		private void _PlayAudio()
		{ 
			_audioManager.PlayAudio(_audioPath, SLGAudioType.UI, _isLoop);
		}

		void OnDisable()
		{
			// Cancels a delayed play that is still waiting, so the sound cannot start after the
			// object is disabled.
			StopAllCoroutines();
			_audioManager.StopAudio(_audioPath, SLGAudioType.UI, _isLoop, true);
		}
	}
}
