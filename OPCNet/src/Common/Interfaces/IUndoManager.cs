using System;
using System.Collections;

namespace OPCNet.Common.Interfaces
{
	/// <summary>
	/// Журнал изменений конфигурации: каждое изменение записывается после того, как сделано, и отменяется в обратном порядке.
	/// </summary>
	public interface IUndoManager
	{
		bool CanUndo { get; }

		/// <summary>
		/// Элемент добавлен в коллекцию; отмена удаляет его.
		/// </summary>
		void AddElement(IList collection, object element);

		/// <summary>
		/// Элемент удалён из коллекции с позиции index; отмена возвращает его туда.
		/// </summary>
		void RemoveElement(IList collection, object element, int index);

		/// <summary>
		/// Свойство объекта изменено; отмена возвращает прежнее значение, а перед ним - то, что смена свойства заменила
		/// (restoreReplaced).
		/// </summary>
		void ChangeProperty(object target, string propertyName, object oldValue, Action restoreReplaced = null);

		void Undo();

		void Clear();

		event EventHandler Changed;
	}
}
