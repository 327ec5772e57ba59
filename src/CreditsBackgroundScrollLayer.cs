using UnityEngine;

/// <summary>
/// Scrolls left forever by recycling its chunks; each chunk is assumed to be width units wide.
/// </summary>
public class CreditsBackgroundScrollLayer : MonoBehaviour
{
	public GameObject[] chunks;

	private int chunkIndex;
	private int totalChunkCount;

	public float width = 1.0f;
	public float scrollSpeed = 1.0f;

	private void Awake()
	{
		// Scrolling waits for Scroll.
		this.enabled = false;

		// First one will be visible at start, all remaining are disabled and shifted and reused
		for (int i = 1; i < chunks.Length; i++)
		{
			SceneToolbox.SetActive(chunks[i], false);
		}
	}

	public void Scroll()
	{
		this.enabled = true;
	}

	public void Stop()
	{
		this.enabled = false;
	}
	
	private void Update()
	{
		transform.position -= new Vector3(scrollSpeed * Time.deltaTime, 0.0f, 0.0f);

		// Once the layer has scrolled past the current chunk, place the next chunk after it
		float shiftPosition = totalChunkCount * width + width / 4.0f;

		if (transform.position.x < -shiftPosition)
		{
			GameObject currentChunk = chunks[chunkIndex];

			int nextIndex = chunkIndex + 1;
			// Wraps to the first chunk, so at least two chunks are needed to avoid placing a chunk
			// relative to itself.
			if (nextIndex > chunks.Length - 1)
			{
				nextIndex = 0;
			}
			GameObject nextChunk = chunks[nextIndex];

			// Prepare the next chunk
			SceneToolbox.SetActive(nextChunk, true);
			nextChunk.transform.position = currentChunk.transform.position + new Vector3(width, 0.0f, 0.0f);

			chunkIndex = nextIndex;
			totalChunkCount++;
		}
	}
}
