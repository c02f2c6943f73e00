/*
 * Represents one entry of the device's parameter tree, built from its raw property, descriptor and
 * value-pointer bytes. On construction it looks up its descriptor in the shared descriptor list
 * and parses that descriptor's bytes into a sequence of modificators, each a header plus a
 * payload. Converters later read names, limits and other settings from those modificators. The
 * property bytes also carry the folder flag and the index into the property table, which
 * GetProperty reads. Children starts empty, and Parent is fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.Interfaces;

namespace CommonMxCommunication.DeviceStructs
{
	public class Node
	{
		public IList<IOption> Options = new List<IOption>();
		private readonly byte[] _nodeDescriptorRaw;
		private readonly byte[] _nodePropertyRaw;
		private readonly byte[] _valuePointer;
		private NodeDescriptor _descriptor;

		public Node Parent { get; private set; }
		public List<Node> Children { get; private set; }
		public NodeProperty Property { get; set; }
		public int CurrentNodeNumber { get; private set; }
		/// <summary>
		/// Stays empty unless a descriptor is present and parsed.
		/// </summary>
		public IEnumerable<NodeModificator> Modificators { get; private set; } = Enumerable.Empty<NodeModificator>();
		public object Value { get; set; }

		public Node(NodeProperty property, byte[] nodePropertyRaw, byte[] descriptorRaw, byte[] value, Node parent, List<NodeDescriptor> descriptors, int currentNodeNumber, int index)
		{
			_nodeDescriptorRaw = descriptorRaw;
			_nodePropertyRaw = nodePropertyRaw;
			Property = property;
			_valuePointer = value;
			Parent = parent;
			CurrentNodeNumber = currentNodeNumber;
			Index = index;
			InitializeDescriptor(descriptors);
			Children = new List<Node>();
		}

		private void InitializeDescriptor(List<NodeDescriptor> descriptors)
		{
			// A descriptor field of all 0xFF bytes means the node has no descriptor; Modificators
			// then stays empty.
			if (_nodeDescriptorRaw.All((descriptorByte => descriptorByte == 0xFF))) return;
			// The raw field is read as one byte or as a 16-bit number and used as an index into
			// the shared list; any other length throws.
			_descriptor = descriptors[NodeDescriptorNumber];
			Modificators = InitializeModificators();
		}

		private IEnumerable<NodeModificator> InitializeModificators()
		{
			List<NodeModificator> modificators = new List<NodeModificator>();
			// Walks the descriptor as a repeating run of header, optional length byte, then
			// payload. The loop stops one byte before the end, so a lone trailing header is
			// ignored.
			for (int i = 0; i < _descriptor.Data.Length - 1; )
			{
				int modificatorSize = 0;
				try
				{
					byte modificatorHeader = _descriptor.Data[i];
					// The payload length comes from, in order: the next byte for headers with the
					// top bit set; the enum length for default, min and max values of enums; the
					// next byte for those of strings; the property's value size for those of other
					// types; otherwise a fixed length per header.
					if (NodeModificator.IsDynamicSize(modificatorHeader))
					{
						i++;
						modificatorSize = _descriptor.Data[i];
					}
					else if (NodeModificator.IsPropertyBasedSize(modificatorHeader) && Property.ValueType == ValueTypes.Enum)
						modificatorSize = Property.EnumLength();
					else if (NodeModificator.IsPropertyBasedSize(modificatorHeader) && Property.ValueType == ValueTypes.String)
						modificatorSize = _descriptor.Data[i++ + 1];
					else if (NodeModificator.IsPropertyBasedSize(modificatorHeader))
						modificatorSize = (int)Property.ValueSize;
					else
						modificatorSize = ModificatorsValues.GetModificatorLenght(modificatorHeader);
					i++;
					// At this point i points at the payload, and finally adds its length. For
					// example, a dynamic header at 0 with length byte 3 puts the payload at 2..4
					// and the next header at 5.
					modificators.Add(new NodeModificator(modificatorSize, modificatorHeader, _descriptor.Data.Skip(i).Take(modificatorSize).ToArray()));
				}
				catch (Exception)
				{
					// Any error, such as reading past the end, ends parsing and keeps the
					// modificators already read.
					break;
				}
				finally
				{
					i += modificatorSize;
				}
			}
			return modificators;
		}

		public bool IsFolder
		{
			// The top bit of the last property byte marks a folder.
			get { return ((_nodePropertyRaw.Last() & 0x80) == 0x80); }
		}

		private int NodeDescriptorNumber
		{
			get
			{
				switch (_nodeDescriptorRaw.Length)
				{
					case 1:
						return _nodeDescriptorRaw[0];
					case 2:
						return BitConverter.ToInt16(_nodeDescriptorRaw, 0);
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		public static NodeProperty GetProperty(List<NodeProperty> properties, byte[] nodePropertiesRaw)
		{
			return properties[GetNodePropertiesNumber(nodePropertiesRaw)];
		}

		private static int GetNodePropertiesNumber(byte[] nodePropertiesRaw)
		{
			byte[] nodeRaw = new byte[nodePropertiesRaw.Length];
			Array.Copy(nodePropertiesRaw, nodeRaw, nodePropertiesRaw.Length);
			// Masking the last byte with 63 clears its top two bits, including the folder bit. For
			// example, 0x85 becomes 0x05.
			nodeRaw[nodeRaw.Length - 1] = (byte)(nodeRaw[nodeRaw.Length - 1] & 63);
			switch (nodeRaw.Length)
			{
				case 1:
					return nodeRaw[0];
				case 2:
					return BitConverter.ToInt16(nodeRaw, 0);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		internal string Name
		{
			get
			{
				ModificatorToAscii lang;
				// TryGetValue leaves lang null for an unlisted language. The header match then
				// fails, and the node number is used as the name.
				SupportedLanguages.LanguageToModificator.TryGetValue(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName, out lang);
				NodeModificator title = Modificators.FirstOrDefault(mod => mod.Header == lang?.Modificator);
				return title.Value == null ? CurrentNodeNumber.ToString() : System.Text.Encoding.GetEncoding(lang.TableCode).GetString(title.Value);
			}
		}

		internal int Index { get; }

		public override string ToString()
		{
			var nametitle = Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.NodeNameEn);
			// Falls back to the type name when the node has no English name modificator.
			return nametitle.Value != null ? System.Text.Encoding.ASCII.GetString(nametitle.Value) : base.ToString();
		}
	}
}
