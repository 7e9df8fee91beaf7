using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paints one car: the body renderers take the main colour and the second renderers the extra one.
/// Each renderer's material is its own copy, so other cars keep their colours.
/// </summary>
public class CarColor : MonoBehaviour
{
	[Header("Кузов")]
	public List<MeshRenderer> bodyRenderers;
	[Header("Дополнительный цвет")]
	public List<MeshRenderer> dopRenderers;

	public void SetColor(Color color)
	{
		foreach (var r in bodyRenderers) r.material.color = color;
	}

	public void SetColorDop(Color color)
	{
		foreach (var r in dopRenderers) r.material.color = color;
	}
}
