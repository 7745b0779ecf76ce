/*
 * Wraps paired GUILayout Begin/End calls in disposable structs, so a using block emits the End
 * call when it exits, whether it exits normally or through an exception. Each AllalorGUILayout
 * method only constructs the matching struct. The struct's constructor issues the Begin call and
 * its Dispose issues the End call, so sections must nest the way the blocks they replace would.
 */
using System;
using UnityEngine;

namespace Allalor.Igloo.CheatManager.GUI
{
	/// <summary>
	/// Encapsulate sections that require Begin AND End to make sure the End is always called (e.g. a GUI.BeginChange that must have a GUI.EndChange, event when an Exception occurs)
	/// </summary>
	public static class AllalorGUILayout
	{
		public static HorizontalSection Horizontal(params GUILayoutOption[] options)
		{
			return new HorizontalSection(options);
		}

		public static HorizontalSection Horizontal(GUIStyle style, params GUILayoutOption[] options)
		{
			return new HorizontalSection(style, options);
		}

		public static ScrollViewSection ScrollView(ref Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
		{
			return new ScrollViewSection(ref scrollPosition, style, options);
		}

		public static VerticalSection Vertical(params GUILayoutOption[] options)
		{
			return new VerticalSection(options);
		}
	}

	/// <summary>
	/// Dispose must run once for every section that is constructed. A section created outside a
	/// using block, or disposed twice, leaves the Begin and End calls unpaired.
	/// </summary>
	public struct HorizontalSection : IDisposable
	{
		public HorizontalSection(params GUILayoutOption[] options)
		{
			GUILayout.BeginHorizontal(options);
		}

		public HorizontalSection(GUIStyle style, params GUILayoutOption[] options)
		{
			GUILayout.BeginHorizontal(style, options);
		}

		public void Dispose()
		{
			GUILayout.EndHorizontal();
		}
	}

	public struct ScrollViewSection : IDisposable
	{
		public ScrollViewSection(ref Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
		{
			// Writes the position returned by GUILayout back through the ref parameter, so the
			// caller's variable follows the user's scrolling from frame to frame.
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, style, options);
		}

		public void Dispose()
		{
			GUILayout.EndScrollView();
		}
	}

	public struct VerticalSection : IDisposable
	{
		public VerticalSection(params GUILayoutOption[] options)
		{
			GUILayout.BeginVertical(options);
		}

		public void Dispose()
		{
			GUILayout.EndVertical();
		}
	}
}
