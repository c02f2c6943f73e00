/*
 * Declares a clipboard for configuration tree items: it copies or cuts cloneable objects, checks
 * whether a node can take a paste, and hands back the held objects through GetObjects or
 * PeekObjects.
 */
using System;
using System.Collections.Generic;

namespace OPCNet.Common.Interfaces
{
	/// <summary>
	/// Буфер обмена элементов дерева конфигурации.
	/// </summary>
	public interface ICopyPasteManager
	{
		void CopyObjects(IEnumerable<ICloneable> obj);

		void CutObjects(IEnumerable<ICloneable> obj);

		bool CanPaste(object node);

		bool IsCutting { get; }

		IEnumerable<object> GetObjects();

		IEnumerable<object> PeekObjects();

		void Clear();
	}
}
