using UnityEngine;
using TMPro;
public class AddScaleJiggleOnTextChange : MonoBehaviour
{
	private ScaleJiggle scaleJiggle;

	private TextMeshProUGUI text;

	private string lastText;

	private bool first = true;

	private void Start()
	{
		text = GetComponent<TextMeshProUGUI>();
		scaleJiggle = GetComponent<ScaleJiggle>();
		lastText = text.text;
	}

	private void Update()
	{
		if (!(text.text == lastText))
		{
			// The first change after Start never jiggles.
			if (first)
			{
				first = false;
			}
			else
			{
				bool parsed = int.TryParse(text.text, out int result);
				// Text that cannot be parsed as the previous value counts as 0.
				int.TryParse(lastText, out int result2);
				if (parsed)
				{
					float num = (float)(result - result2) * 0.2f;
					// Only the sign matters here: a rise pushes 3, while a fall or no change
					// pushes -3. Going from 5 to 12 gives 3.
					num = ((!(num > 0f)) ? (-3) : 3);
					scaleJiggle.AddForce(num * 1f);
				}
				else
				{
					// Text that is not a number gets a larger push of 10.
					scaleJiggle.AddForce(10f);
				}
			}
		}
		lastText = text.text;
	}
}
