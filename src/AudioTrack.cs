/*
 * Wraps one AudioSource with a numbered set of clips. It can start a clip at once or schedule it
 * on the audio DSP clock, and it can measure loudness from the source's output. The audioSource
 * property must be set before any playback or RMS call.
 */
using UnityEngine;

[System.Serializable]
public class AudioTrack
{
		public int trackNumber;
		public AudioClip[] audioClips;

		private AudioSource _audioSource;

		public AudioSource audioSource
		{
				get { return _audioSource;  }
				set { _audioSource = value; }
		}

		public void PlayClipNow(int clipNumber, bool loop)
		{
				// A clip number that is out of range is ignored here without any log.
				if(clipNumber < audioClips.Length)
				{
						_audioSource.clip = audioClips[clipNumber];
						_audioSource.loop = loop;
						_audioSource.Play();
				}
		}

		public void QueueClip(int clipNumber, double scheduleTime, bool loop)
		{
				if(clipNumber < audioClips.Length)
				{
						_audioSource.clip = audioClips[clipNumber];
						_audioSource.loop = loop;
						_audioSource.PlayScheduled(scheduleTime);
				}
				else
					Debug.LogError("AudioClip number not found (array out of range)!");
		}

		public float GetRMS()
		{
				// The two channel values are added rather than averaged, so the result can reach
				// twice the level of one channel.
				return CalcRMSForChannel(0) + CalcRMSForChannel(1);
		}

		private float CalcRMSForChannel(int channel)
		{
				var N = 4096; // RMS window
				float[] waveData= new float[N];
				_audioSource.GetOutputData(waveData, channel);
				float sqrSum =0f;
				for (var i=0; i<N; i++)
				{
						sqrSum += waveData[i]*waveData[i];
				}
				return Mathf.Sqrt(sqrSum/N);
		}

		public void DrawSpectrum()
		{
		}
}
