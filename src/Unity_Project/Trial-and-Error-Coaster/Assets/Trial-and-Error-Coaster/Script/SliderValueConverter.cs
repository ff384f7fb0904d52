/*
 * Maps a whole-number slider's ticks to min plus ticks times step: min 0.5, max 3 and step 0.25
 * give ticks 0 to 10, and an initial value of 1 starts at tick 2.
 */
using UnityEngine;
using UnityEngine.UI;

// スライダーの目盛(0,1,2...)を min..max の step 刻みの値に変換する
public class SliderValueConverter {
	private Slider slider;
	private Text text;
	private float min;
	private float step;

	public SliderValueConverter(Slider slider, Text text, float min, float max, float step, float initValue) {
		this.slider = slider;
		this.text = text;
		this.min = min;
		this.step = step;
		slider.wholeNumbers = true;
		slider.minValue = 0;
		slider.maxValue = Mathf.RoundToInt((max - min) / step);
		slider.value = Mathf.RoundToInt((initValue - min) / step);
		update();
	}

	// 現在の値を返し、テキストに表示する
	public float update() {
		// Rounding to 4 places removes float error, so 0.1 steps show 0.3 and not 0.30000001.
		float value = (float)System.Math.Round(min + slider.value * step, 4);
		if (text != null) {
			text.text = value.ToString();
		}
		return value;
	}

	public void setIncrementButton(GameObject plus, GameObject minus) {
		// The buttons move one tick, and the slider keeps the value within its range.
		plus.GetComponent<Button>().onClick.AddListener(() => { slider.value += 1; });
		minus.GetComponent<Button>().onClick.AddListener(() => { slider.value -= 1; });
	}
}
