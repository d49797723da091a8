/*
 * Plays inspector-configured UI tweens with LeanTween on up to four channels: position, scale,
 * rotation and Image color, each with its own duration and delay. StartTween snaps each enabled
 * channel to its start value and tweens it to its end value. ReverseTween snaps to the end value
 * and tweens back using a separate ease. With TweenChild set, Reset and StartTween also run on
 * LeanTweenUI components of direct children. Tweens can also be launched automatically from Start
 * or OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
sealed class LeanTweenUI : MonoBehaviour {
	
	[SerializeField]
	Vector2							Source = Vector2.zero;

	[SerializeField]
	bool							m_Move;
	[SerializeField]
	float							m_MoveSpeed;
	[SerializeField]
	float							m_MoveDelay;
	[SerializeField]
	Vector2							m_MoveEndPos = Vector2.one;
	[SerializeField]
	bool							m_ResetOnAwake;

	//Scale
	[SerializeField]
	bool							m_Scale;
	[SerializeField]
	Vector3							source;
	[SerializeField]
	float							m_ScaleSpeed;
	[SerializeField]
	float							m_ScaleDelay;
	[SerializeField]
	Vector3							m_ScaleEnd;

	//Rotate
	[SerializeField]
	bool							m_Rotate;
	[SerializeField]
	Vector3							eulerSource = Vector3.zero;
	[SerializeField]
	Vector3							m_RotateEndRot = Vector3.one;
	[SerializeField]
	float							m_RotateSpeed;
	[SerializeField]
	float							m_RotateDelay;

	//Color
	[SerializeField]
	bool							m_Color = false;
	[SerializeField]
	Color							sourceColor = Color.white;
	[SerializeField]
	Color							m_ColorEnd = Color.black;
	[SerializeField]
	float							m_ColorSpeed;
	[SerializeField]
	float							m_ColorDelay;

	public bool						TweenOnStart;
	public bool						TweenOnEnable;

	[SerializeField]
	LeanTweenType					Move_Ease_Type;
	[SerializeField]
	LeanTweenType					Reverse_Ease_Type;

	public bool TweenChild;
	
	RectTransform					m_RectTransform;
	
	void Awake()
	{
		m_RectTransform = GetComponent<RectTransform>();
		if (m_ResetOnAwake)
		{
			// Only position is reset here; scale, rotation and color keep their current values
			// until Reset or a tween runs.
			m_RectTransform.anchoredPosition = Source;
		}
	}

	public void						Reset ()
	{
		// May run before Awake has cached the RectTransform (an inactive child of a TweenChild parent), so it is fetched here if missing.
		if (m_RectTransform == null)
		{
			m_RectTransform = GetComponent<RectTransform>();
		}

		if (m_Move)
		{
			m_RectTransform.anchoredPosition = Source;
		}

		if (m_Scale)
		{
			gameObject.transform.localScale = source;
		}

		if (m_Rotate)
		{
			gameObject.transform.localRotation = Quaternion.Euler(eulerSource);
		}

		if (m_Color)
		{
			this.GetComponent<Image>().color = sourceColor;
		}

		if (TweenChild)
		{
			for (var i = 0; i < transform.childCount; ++i)
			{
				// Only direct children are checked, so deeper descendants are reached only through
				// children that also set TweenChild.
				var tween = this.transform.GetChild(i).GetComponent<LeanTweenUI>();
				// Disabled child components are reset too, unlike in StartTween, which skips them.
				if (tween != null)
				{
					tween.Reset();
				}
			}
		}
	}

	public void						StartTween()
	{
		// May run before Awake has cached the RectTransform (a parent's OnEnable with TweenChild), so it is fetched here if missing.
		if (m_RectTransform == null)
		{
			m_RectTransform = GetComponent<RectTransform>();
		}

		if (m_Move)
		{
			m_RectTransform.anchoredPosition = Source;
			// Durations come from the speed fields, so larger values mean slower tweens.
			LeanTween.move(gameObject.GetComponent<RectTransform>(), m_MoveEndPos, m_MoveSpeed).setDelay(m_MoveDelay).setEase(Move_Ease_Type);
		}

		if (m_Scale)
		{
			gameObject.transform.localScale = source;
			LeanTween.scale(gameObject, m_ScaleEnd, m_ScaleSpeed).setDelay(m_ScaleDelay).setEase(Move_Ease_Type);
		}

		if (m_Rotate)
		{
			gameObject.transform.localRotation = Quaternion.Euler(eulerSource);
			LeanTween.rotateLocal(gameObject, m_RotateEndRot, m_RotateSpeed).setDelay(m_RotateDelay).setEase(Move_Ease_Type);
		}

		if (m_Color)
		{
			this.GetComponent<Image>().color = sourceColor;
			// setFromColor makes the tween start from sourceColor, matching the color just set on
			// the Image.
			LeanTween.color(m_RectTransform, m_ColorEnd, m_ColorSpeed).setFromColor(sourceColor).setEase(Move_Ease_Type).setDelay(m_ColorDelay);
		}

		if (TweenChild)
		{
			for (var i = 0; i < transform.childCount; ++i)
			{
				var tween = this.transform.GetChild(i).GetComponent<LeanTweenUI>();
				if (tween != null)
				{
					if (!tween.enabled)
					{
						continue;
					}
					
					tween.StartTween();
				}
			}
		}
	}

	public void						ReverseTween()
	{
		if (m_RectTransform == null)
		{
			m_RectTransform = GetComponent<RectTransform>();
		}

		//Move
		if (m_Move)
		{
			// Mirrors StartTween's steps with start and end swapped, and works only on this
			// object's own channels.
			m_RectTransform.anchoredPosition = m_MoveEndPos;
			LeanTween.move(gameObject.GetComponent<RectTransform>(), Source, m_MoveSpeed).setDelay(m_MoveDelay).setEase(Reverse_Ease_Type);
		}

		//Scale
		if (m_Scale)
		{
			gameObject.transform.localScale = m_ScaleEnd;
			LeanTween.scale(gameObject, source, m_ScaleSpeed).setDelay(m_ScaleDelay).setEase(Reverse_Ease_Type);
		}

		//Rotate
		if (m_Rotate)
		{
			gameObject.transform.localRotation = Quaternion.Euler(m_RotateEndRot);
			LeanTween.rotateLocal(gameObject, eulerSource, m_RotateSpeed).setDelay(m_RotateDelay).setEase(Reverse_Ease_Type);
		}

		//Color
		if (m_Color)
		{
			this.GetComponent<Image>().color = m_ColorEnd;
			LeanTween.color(m_RectTransform, sourceColor, m_ColorSpeed).setFromColor(m_ColorEnd).setEase(Reverse_Ease_Type).setDelay(m_ColorDelay);
		}
	}

	void							Start () {
		// Start runs once per component lifetime, so a component with TweenOnStart does not replay
		// when re-enabled.
		if (TweenOnStart)
		{
			StartTween();
		}
	}

	void							OnEnable()
	{
		if (TweenOnEnable)
		{
			// With both flags set, the tween plays only from Start. OnEnable runs before Start on
			// the first enable, so allowing both would start the tween twice.
			if (!TweenOnStart)
			{
				StartTween();
			}
		}
	}
}
