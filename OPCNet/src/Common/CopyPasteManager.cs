/*
 * Holds one clipboard of configuration tree elements. CopyObjects and CutObjects store the
 * selection and mark it filled, and CanPaste checks the target node's kind against every stored
 * element. GetObjects hands out clones after a copy, but after a cut it returns the stored objects
 * themselves. After that the clipboard reports nothing to paste until the next copy or cut.
 */
using System.Collections.Generic;
using System.Linq;
using OPCNet.Model.Configuration;
using OPCNet.Common.Interfaces;
using OPCNet.Common.TypeData;

namespace OPCNet.Common
{
    public class CopyPasteManager : ICopyPasteManager
    {
        private bool _isFilled;
        private IEnumerable<System.ICloneable> _copiedObjects;
        private bool _isCutting;

        public void CopyObjects(IEnumerable<System.ICloneable> obj)
        {
            _copiedObjects = obj;
            _isCutting = false;
            _isFilled = true;
        }

        /// <summary>
        /// Allowed targets follow the tree levels: a server takes nodes, a node takes devices, and
        /// a device or group takes groups and tags. Any other target is refused.
        /// </summary>
        public bool CanPaste(object node)
        {
            if (!_isFilled) return false;

            var element = node as BaseElement;
            if (element == null) return false;

            // если родитель работает по JalmenexCloud, то запрещаем комманды
            if (element.FindParent<NodeElement>()?.TypeProtocol == TypeCommunicationProtocol.JalmenexCloud) return false;

            if (node is ServerElement)
            {
                return _copiedObjects.All(o => o is NodeElement);
            }
            if (node is NodeElement)
            {
                return _copiedObjects.All(o => o is DeviceElement);
            }
            if (node is DeviceElement)
            {
                return _copiedObjects.All(o => o is GroupElement || o is TagElement);
            }
            if (node is GroupElement)
            {
                return _copiedObjects.All(o => o is GroupElement || o is TagElement);
            }
            
            return false;
        }

        public bool IsCutting => _isCutting;

        public IEnumerable<object> GetObjects()
        {
            if (_isCutting)
            {
                _isFilled = false;
                return _copiedObjects;
            }
            // Select is deferred, so each enumeration of the result clones again and yields new
            // objects.
            return _copiedObjects.Select(o=>o.Clone());
        }

        /// <summary>
        /// Returns the stored objects without cloning or clearing the cut state. The result is null
        /// before any copy or cut and after Clear.
        /// </summary>
        public IEnumerable<object> PeekObjects()
        {
            return _copiedObjects;
        }

        public void Clear()
        {
            _copiedObjects = null;
            _isCutting = false;
            _isFilled = false;
        }

        public void CutObjects(IEnumerable<System.ICloneable> obj)
        {
            _copiedObjects = obj;
            _isCutting = true;
            _isFilled = true;
        }
    }
}
