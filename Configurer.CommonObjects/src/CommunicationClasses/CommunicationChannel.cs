using System;

namespace Configurer.CommonObjects.CommunicationClasses
{
	/// <summary>
	///     Канал связи. Channels of the same kind with the same title and priority are equal, so
	///     protocols offering the same channel share it.
	/// </summary>
	public class CommunicationChannel
	{
		public CommunicationChannel(string title, Guid id, int priority)
		{
			Title = title;
			Id = id;
			Priority = priority;
		}

		public string Title { get; }
		public Guid Id { get; }

		/// <summary>
		/// Channels are listed by ascending priority.
		/// </summary>
		public int Priority { get; }

		public override bool Equals(object obj)
		{
			var other = obj as CommunicationChannel;
			return other != null && other.GetType() == GetType() && other.Title == Title && other.Priority == Priority;
		}

		public override int GetHashCode()
		{
			return ((Title?.GetHashCode() ?? 0) * 397) ^ Priority;
		}

		public override string ToString()
		{
			return Title;
		}
	}
}
