/*
 * Watches the TextMeshProUGUI text every frame and jiggles its ScaleJiggle when the text changes.
 * The first change after Start is ignored.
 */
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
		if (text.text != lastText)
		{
			if (first)
			{
				first = false;
			}
			else
			{
				bool parsed = int.TryParse(text.text, out int value);
				int.TryParse(lastText, out int lastValue);
				if (parsed)
				{
					// Only the sign survives: 7 to 12 gives 1.0 and a force of 3, and 12 to 7
					// gives -3. An unparsable old text counts as 0.
					float force = (value - lastValue) * 0.2f;
					force = force > 0f ? 3 : -3;
					scaleJiggle.AddForce(force * 1f);
				}
				else
				{
					// Any non-numeric text change gets a fixed jiggle of 10.
					scaleJiggle.AddForce(10f);
				}
			}
		}
		lastText = text.text;
	}
}
