/*
 * Keeps a list of enumerators, advances each one step per Update and drops those that have
 * finished.
 */
using System.Collections;
using System.Collections.Generic;

namespace Allalor.Igloo.AssetBundle
{
	internal sealed class AsyncOperationEngine
	{
		private readonly List<IEnumerator> operationList;

		public AsyncOperationEngine()
		{
			operationList = new List<IEnumerator>();
		}

		public void Add(IEnumerator operation)
		{
			operationList.Add(operation);
		}

		// Update all operations once and remove them when its done
		public void Update()
		{
			for (var i = 0; i < operationList.Count; i++)
			{
				var operation = operationList[i];

				if (!operation.MoveNext())
				{
					// Decrementing i stops the next operation from being skipped after a removal;
					// operations added during a step are reached in the same pass because Count is
					// read again each iteration.
					operationList.RemoveAt(i--);
				}
			}
		}
	}
}
