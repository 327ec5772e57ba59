/*
 * Plays heart particles, plus stars at the top level, scaled by a scoring level clamped to 1..4,
 * and a sound for the client or the date. Play configures each particle system before starting it
 * and picks the sound tier from the same clamped level.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PositiveScoringEffects : MonoBehaviour {
	public SpriteParticleSystem heartParticles;
	public SpriteParticleSystem starParticles;
	public float maxSpeed = 1f;

	public void Play(int level, bool isClient) {
		if (level < 1) {
			level = 1;
		}
		else if (level > 4) {
			level = 4;
		}

		ConfigureHearts(level);
		ConfigureStars(level);
		PlaySFX(level, isClient);
	}

	/// <summary>
	/// Higher levels give bigger, faster and more numerous hearts; levels 3 and 4 share size and
	/// speed and differ only in count and rate.
	/// </summary>
	private void ConfigureHearts(int level) {
		switch (level) {
			case 1:
				heartParticles.minSize = 0.4f;
				heartParticles.maxSize = 0.6f;
				heartParticles.speed = maxSpeed * 0.75f;
				heartParticles.particlesPerSecond = 10;
				heartParticles.particlesToSpawn = 5;
				break;
			case 2:
				heartParticles.minSize = 0.5f;
				heartParticles.maxSize = 0.75f;
				heartParticles.speed = maxSpeed * 0.9f;
				heartParticles.particlesPerSecond = 20;
				heartParticles.particlesToSpawn = 10;
				break;
			case 3:
				SetupHighScoringHearts();
				heartParticles.particlesPerSecond = 20;
				heartParticles.particlesToSpawn = 16;
				break;
			case 4:
				SetupHighScoringHearts();
				heartParticles.particlesPerSecond = 36;
				heartParticles.particlesToSpawn = 24;
				break;
		}
		// The spawn cone is 35 to 145 degrees for every level.
		heartParticles.spawnAngleMin = 35f;
		heartParticles.spawnAngleMax = 145f;

		heartParticles.Play();
	}

	private void SetupHighScoringHearts() {
		heartParticles.minSize = 0.75f;
		heartParticles.maxSize = 1f;
		heartParticles.speed = maxSpeed;
	}

	private void ConfigureStars(int level) {
		switch (level) {
			// Below level 4, any running star burst is stopped.
			case 1:
			case 2:
			case 3:
				starParticles.Stop();
				break;
			case 4:
				starParticles.spawnAngleMin = 35f;
				starParticles.spawnAngleMax = 145f;
				starParticles.speed = maxSpeed;
				starParticles.Play();
				break;
		}
	}

	private void PlaySFX(int level, bool isClient) {
		switch (level) {
			case 1:
				MasterAudio.PlaySoundAndForget(isClient ? "love_hearts_client_low" : "love_hearts_date_low");
				break;
			case 2:
				MasterAudio.PlaySoundAndForget(isClient ? "love_hearts_client_med" : "love_hearts_date_med");
				break;
			case 3:
			case 4:
				// Levels 3 and 4 share the high sound.
				MasterAudio.PlaySoundAndForget(isClient ? "love_hearts_client_high" : "love_hearts_date_high");
				break;
		}
	}
}
