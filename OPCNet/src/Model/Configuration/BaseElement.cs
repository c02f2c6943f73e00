using System;
using System.Linq;
using Newtonsoft.Json;
using OPCNet.Common.TypeData;

namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Элемент конфигурации сервера. Копия (Clone) - полная копия поддерева с новыми идентификаторами.
	/// </summary>
	public abstract class BaseElement : TreeObject, ICloneable
	{
		/// <summary>
		/// Настройки, с которыми дерево конфигурации записывается в JSON (файл конфигурации, шаблоны, копии).
		/// </summary>
		public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.Auto,
			Formatting = Formatting.Indented
		};

		private string _comment;

		public string Comment
		{
			get { return _comment; }
			set { Set(ref _comment, value); }
		}

		/// <summary>
		/// Новый дочерний элемент (ещё не добавленный в ChildElements) с параметрами протокола своего узла.
		/// Пустое имя заменяется первым свободным среди соседей: "Device1", "Device2"...
		/// </summary>
		public T CreateNewChild<T>(string name) where T : BaseElement, new()
		{
			var child = new T();
			child.Name = string.IsNullOrEmpty(name) ? GetFreeChildName(typeof(T).Name.Replace("Element", string.Empty)) : name;
			var node = FindParent<NodeElement>();
			if (node != null)
			{
				child.AdaptToProtocol(node.TypeProtocol.ToFamily());
			}
			return child;
		}

		/// <summary>
		/// Первое имя prefix1, prefix2... которого нет среди дочерних элементов; цифры в конце prefix отбрасываются
		/// (копия "Device1" - "Device2").
		/// </summary>
		public string GetFreeChildName(string prefix)
		{
			prefix = prefix.TrimEnd("0123456789".ToCharArray());
			var number = 1;
			while (ChildElements.Any(c => c.Name == prefix + number)) number++;
			return prefix + number;
		}

		/// <summary>
		/// Даёт элементу и его поддереву параметры семейства протоколов; параметры того же семейства остаются.
		/// </summary>
		public virtual void AdaptToProtocol(TypeFamilyProtocol family)
		{
			foreach (var child in ChildElements.OfType<BaseElement>())
			{
				child.AdaptToProtocol(family);
			}
		}

		public object Clone()
		{
			var copy = (BaseElement) JsonConvert.DeserializeObject(JsonConvert.SerializeObject(this, typeof(BaseElement), JsonSettings), typeof(BaseElement), JsonSettings);
			foreach (var element in copy.FindChildren<BaseElement>())
			{
				element.Id = Guid.NewGuid();
			}
			return copy;
		}
	}
}
