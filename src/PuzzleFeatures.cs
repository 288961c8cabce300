/*
 * Plain data holder for a puzzle's time left, its x and y sizes, and word and number flags.
 */
using UnityEngine;

public class PuzzleFeatures {
	public float timeLeft;
	public int size_x;
	public int size_y;
	public bool words;
	public bool numbers;
}
