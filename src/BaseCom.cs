/*
 * Fields shared by the building, facility and office components.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseCom : MonoBehaviour
{
	public GameObject progressPrefab;
	public RectTransform GameWorldCanvas;
	public int ConfigID;
}
