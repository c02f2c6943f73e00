using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalaSoft.MvvmLight;
using OPCNet.Common;
using OPCNet.Common.TypeData;
using OPCNet.Communication;
using OPCNet.Model.Runtime;

namespace OPCNet.ViewModel.TreeObjects.Grid
{
    /// <summary>
    /// Таблица тегов работающего сервера: значения обновляются опросом, новое значение уходит в очередь записей.
    /// </summary>
    public class GridTagsViewModel : ViewModelBase, IDisposable
    {
        public GridTagsViewModel(IOpcRequestQueue wrapper, IEnumerable<TagObject> tags, bool canModifyTags)
        {
            Tags = tags.Select(t => new GridTagViewModel(wrapper, t, canModifyTags)).ToList();
        }

        public List<GridTagViewModel> Tags { get; }

        public void Dispose()
        {
            Tags.ForEach(t => t.Dispose());
        }
    }

    public class GridTagViewModel : TagObjectViewModel
    {
        private readonly IOpcRequestQueue _wrapper;
        private readonly ITypeValues _typeValues;

        public GridTagViewModel(IOpcRequestQueue wrapper, TagObject tag, bool canModifyTags)
            : base(tag)
        {
            _wrapper = wrapper;
            Tag = tag;
            _typeValues = FactoryTypeValues.GetInstance(tag.Config.TypeFamilyProtocol);
            CanWrite = canModifyTags && tag.Config.AccessPermissions == TypeAccessPermissions.ReadWrite;
        }

        public TagObject Tag { get; }

        public string TypeValue => _typeValues.Types[Tag.Config.TypeDataValue];

        /// <summary>
        /// Можно ли записать значение: сервер разрешает менять теги и тег доступен для записи.
        /// </summary>
        public bool CanWrite { get; }

        /// <summary>
        /// Введённое значение (текст) приводится к типу тега и ставится в очередь записи; показывается прочитанное.
        /// </summary>
        public object Value
        {
            get { return Tag.Value; }
            set
            {
                if (!CanWrite) return;
                _wrapper.Write(Tag, Convert.ChangeType(value, _typeValues.GetValueType(Tag.Config.TypeDataValue), CultureInfo.CurrentCulture));
            }
        }

        public DateTime TimeStamp => Tag.TimeStamp;

        public bool IsValid => Tag.IsValid;
    }
}
