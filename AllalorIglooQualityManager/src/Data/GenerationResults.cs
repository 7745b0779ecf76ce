/*
 * Holds how many times a tester generated content, in a private serialized field so JsonUtility
 * can read and write it; None is a shared instance that starts at zero.
 */
using System;
using UnityEngine;

namespace Allalor.Igloo.QualityManager.Data
{
	[Serializable]
	public class GenerationResults
	{
		#region Fields

		[SerializeField]
		private int m_GenerationCount;

		#endregion

		#region Properties

		public int GenerationCount
		{
			get => m_GenerationCount;
			set => m_GenerationCount = value;
		}

		#endregion

		#region Static Fiels

		public static readonly GenerationResults None = new GenerationResults();

		#endregion
	}
}
