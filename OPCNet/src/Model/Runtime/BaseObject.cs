using System.Collections.Generic;
using OPCNet.Model.Configuration;

namespace OPCNet.Model.Runtime
{
	/// <summary>
	/// Объект работающего сервера; построен по элементу конфигурации и имеет тот же идентификатор.
	/// </summary>
	public abstract class BaseObject : TreeObject
	{
		protected BaseObject(BaseElement config)
		{
			Id = config.Id;
			Name = config.Name;
		}

		/// <summary>
		/// Теги поддерева (тег - сам себя).
		/// </summary>
		public List<TagObject> TagsList => FindChildren<TagObject>();
	}
}
