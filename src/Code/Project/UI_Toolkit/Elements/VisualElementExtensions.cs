/*
 * Runs a configuring action on an element and returns the same element, so calls can be chained.
 */
using System;
using UnityEngine.UIElements;

public static class VisualElementExtensions
{
	public static T With<T>(this T element, Action<T> configure) where T : VisualElement
	{
		configure(element);
		return element;
	}
}
