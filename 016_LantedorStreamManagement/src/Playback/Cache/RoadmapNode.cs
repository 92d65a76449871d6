using System.Collections.Generic;

namespace Lantedor.StreamManagement.Playback.Cache
{
	/// <summary>
	/// Encapsulate node and kepp the roadmap not mutable
	/// </summary>
	public class RoadmapNode
	{
		private readonly LinkedListNode<SourceSequence> m_node;

		public SourceSequence Value
		{
			// Walking outside a list only happens through Previous and Next, which yield null at
			// the ends rather than wrapping.
			get { return m_node?.Value; }
		}

		public RoadmapNode Previous
		{
			get { return m_node.Previous != null ? new RoadmapNode(m_node.Previous) : null; }
		}

		public RoadmapNode Next
		{
			get { return m_node.Next != null ? new RoadmapNode(m_node.Next) : null; }
		}

		public RoadmapNode(LinkedListNode<SourceSequence> node)
		{
			Guard.ArgumentNotNull(node, nameof(node));
			m_node = node;
		}

		/// <summary>
		/// Equality and hashing use the wrapped node, so two wrappers of the same list node are
		/// equal.
		/// </summary>
		public override int GetHashCode()
		{
			return m_node.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var other = obj as RoadmapNode;
			return other != null && Equals(m_node, other.m_node);
		}

		/// <summary>
		/// Enumerates the current node and all subsequent nodes
		/// </summary>
		public IEnumerable<RoadmapNode> Enumerate()
		{
			// The current node is yielded first; walking stops after the last node, and a node
			// removed from its list has no neighbours, so it yields only itself.
			var current = this;
			while (current != null)
			{
				yield return current;
				current = current.Next;
			}
		}

		/// <summary>
		/// Enumerates the current node and all preceding nodes
		/// </summary>
		public IEnumerable<RoadmapNode> EnumerateReversed()
		{
			var current = this;
			while (current != null)
			{
				yield return current;
				current = current.Previous;
			}
		}
	}
}
