/*
 * Callback lists for zero to three arguments, each pairing a linked list that keeps callbacks in
 * insertion order with a dictionary from callback to its list node. The dictionary lets duplicate
 * checks and removals find a node without scanning the list. Call walks the list in a way that
 * lets callbacks add or remove entries while it runs. The four classes behave alike apart from the
 * arguments they pass.
 */
using System;
using System.Collections.Generic;

namespace TMPro 
{
	public class FastAction
	{
		private LinkedList<Action> delegates = new LinkedList<Action>();
		private Dictionary<Action, LinkedListNode<Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

		public void Add(Action rhs)
		{
			// A callback equal to one already registered is ignored, so it runs once per Call
			// however often it is added.
			if (lookup.ContainsKey(rhs)) return;

			lookup[rhs] = delegates.AddLast(rhs);
		}

		public void Remove(Action rhs)
		{
			LinkedListNode<Action> node;
			// Removing a callback that is not registered does nothing.
			if (lookup.TryGetValue(rhs, out node))
			{   
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}

		public void Call()
		{
			// Callbacks run in add order. Ones added during the pass are reached in it, and a
			// callback that removes its own node does not end the pass.
			for (var current = delegates.First; current != null; )
			{
				// The successor is saved before the call, because removing the current node from
				// its list also clears its Next.
				var next = current.Next;
				var curr = current.Value;
				curr();
				// A node removed during its callback has List set to null, so the saved successor
				// is used; otherwise Next is read again so nodes appended meanwhile are visited.
				current = current.List != null ? current.Next : next;
			}
		}
	}

	public class FastAction<A>
	{
		private LinkedList<Action<A>> delegates = new LinkedList<Action<A>>();
		private Dictionary<Action<A>, LinkedListNode<Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

		public void Add(Action<A> rhs)
		{
			if (lookup.ContainsKey(rhs)) return;

			lookup[rhs] = delegates.AddLast(rhs);
		}

		public void Remove(Action<A> rhs)
		{
			LinkedListNode<Action<A>> node;
			if (lookup.TryGetValue(rhs, out node))
			{   
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}

		public void Call(A a)
		{
			// Every callback in the pass receives the same argument value.
			for (var current = delegates.First; current != null; )
			{
				var next = current.Next;
				var curr = current.Value;
				curr(a);
				// Same advance rule as the parameterless version: the saved successor is used if
				// this node was removed, else the current Next.
				current = current.List != null ? current.Next : next;
			}
		}
	}

	public class FastAction<A, B>
	{
		private LinkedList<Action<A, B>> delegates = new LinkedList<Action<A, B>>();
		private Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>> lookup = new Dictionary<Action<A, B>, LinkedListNode<Action<A, B>>>();

		public void Add(Action<A, B> rhs)
		{
			if (lookup.ContainsKey(rhs)) return;
			
			lookup[rhs] = delegates.AddLast(rhs);
		}

		public void Remove(Action<A, B> rhs)
		{
			LinkedListNode<Action<A, B>> node;
			if (lookup.TryGetValue(rhs, out node))
			{   
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}

		public void Call(A a, B b)
		{
			for (var current = delegates.First; current != null; )
			{
				var next = current.Next;
				var curr = current.Value;
				curr(a, b);
				current = current.List != null ? current.Next : next;
			}
		}
	}

	public class FastAction<A, B, C>
	{
		private LinkedList<Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
		private Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();

		public void Add(Action<A, B, C> rhs)
		{
			if (lookup.ContainsKey(rhs)) return;

			lookup[rhs] = delegates.AddLast(rhs);
		}

		public void Remove(Action<A, B, C> rhs)
		{
			LinkedListNode<Action<A, B, C>> node;
			if (lookup.TryGetValue(rhs, out node))
			{   
				lookup.Remove(rhs);
				delegates.Remove(node);
			}
		}
		
		public void Call(A a, B b, C c)
		{
			for (var current = delegates.First; current != null; )
			{
				var next = current.Next;
				var curr = current.Value;
				curr(a, b, c);
				current = current.List != null ? current.Next : next;
			}
		}
	}
}
