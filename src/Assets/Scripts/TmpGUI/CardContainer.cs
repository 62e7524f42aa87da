/*
 * Parents a card UI element under this container, either at once or after a delay measured in real
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class CardContainer : MonoBehaviour 
{
    public void AddCardDelayed(CardUI uiCard, float delay)
    {
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		StartCoroutine(AddCard(uiCard, delay));
    }

	public void AddCardImmediate(CardUI uiCard)
	{
		gameObject.SetActive(true);
		RectTransform tran = uiCard.GetComponent<RectTransform>();
		tran.SetParent(transform);
	}

	private IEnumerator AddCard(CardUI uiCard, float delay)
	{
		yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(delay));
		RectTransform tran = uiCard.GetComponent<RectTransform>();
		tran.SetParent(transform);
	}
}
