using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace OPCNet.Model.Configuration
{
	/// <summary>
	/// Узел дерева сервера (конфигурации или среды исполнения): имя, родитель и дочерние узлы.
	/// Добавленный в ChildElements узел получает этот узел родителем.
	/// </summary>
	public abstract class TreeObject : INotifyPropertyChanged
	{
		private string _name;

		protected TreeObject()
		{
			ChildElements = new ObservableCollection<TreeObject>();
			ChildElements.CollectionChanged += (s, e) =>
			{
				if (e.NewItems == null) return;
				foreach (TreeObject child in e.NewItems)
				{
					child.ParentElement = this;
				}
			};
		}

		public Guid Id { get; set; } = Guid.NewGuid();

		public string Name
		{
			get { return _name; }
			set { Set(ref _name, value); }
		}

		[JsonIgnore]
		public TreeObject ParentElement { get; private set; }

		public ObservableCollection<TreeObject> ChildElements { get; }

		/// <summary>
		/// Имя с путём от узла связи: "Узел.Устройство.Группа.Тег"; корень (сервер) в путь не входит.
		/// </summary>
		[JsonIgnore]
		public string FullName => ParentElement?.ParentElement == null ? Name : ParentElement.FullName + "." + Name;

		/// <summary>
		/// Ближайший узел типа T: этот или один из его предков.
		/// </summary>
		public T FindParent<T>() where T : TreeObject
		{
			for (var element = this; element != null; element = element.ParentElement)
			{
				if (element is T found) return found;
			}
			return null;
		}

		/// <summary>
		/// Все узлы типа T в поддереве, включая этот, в порядке обхода дерева.
		/// </summary>
		public List<T> FindChildren<T>() where T : TreeObject
		{
			var result = new List<T>();
			if (this is T self) result.Add(self);
			foreach (var child in ChildElements)
			{
				result.AddRange(child.FindChildren<T>());
			}
			return result;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value)) return;
			field = value;
			OnPropertyChanged(propertyName);
		}

		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
