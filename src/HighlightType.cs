/*
 * Highlight shapes, where None is the zero value a field defaults to.
 */
using UnityEngine;

public enum HighlightType { None, Circle, RoundedRect, InnerOutline }
