// Stand-in for the post-processing package (UnityEngine.PostProcessing): the camera component and its profile as data.
// Nothing is rendered.
using System;
using UnityEngine;

namespace UnityEngine.PostProcessing
{
	public class PostProcessingBehaviour : MonoBehaviour
	{
		public PostProcessingProfile profile;
	}

	public class PostProcessingProfile : ScriptableObject
	{
		public MotionBlurModel motionBlur = new MotionBlurModel();
	}

	[Serializable]
	public class MotionBlurModel
	{
		[SerializeField] private bool m_Enabled;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}
	}
}
