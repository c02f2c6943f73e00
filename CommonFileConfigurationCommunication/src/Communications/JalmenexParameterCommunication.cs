/*
 * Keeps where one parameter lives on a Jalmenex device and moves its value through a
 * JalmenexMasterLoader. A read turns the loader's answer back into a value through the converter,
 * and a write turns the value into the converter's form first. Hash, channel and index go to the
 * loader on every call, and equality rests on the same members.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Jalmenex.CommonConfiguration.Extensions;

namespace CommonFileConfigurationCommunication.Communications
{
	/// <summary>
	/// Where a parameter lies in a Jalmenex device: the name whose hash addresses it, the channel and
	/// the optional index.
	/// </summary>
	[DataContract(IsReference = true)]
	public class JalmenexParameterCommunication : IParametersCommunication
	{
		public JalmenexParameterCommunication(string hash, int channelIndex, ushort? index, IJalmenexValueConverter converter)
		{
			Hash = hash;
			ChannelIndex = channelIndex;
			Index = index;
			Converter = converter;
		}

		[DataMember]
		public string Hash { get; private set; }

		[DataMember]
		public int ChannelIndex { get; private set; }

		[DataMember]
		public ushort? Index { get; private set; }

		[DataMember]
		public IJalmenexValueConverter Converter { get; private set; }

		public async Task<object> ReadData(JalmenexMasterLoader loader, Parameter parameter)
		{
			// The parameter's current value goes to ConvertBack along with the data read; the
			// result is returned, not stored in the parameter.
			return Converter.ConvertBack(await loader.ReadData(Hash, ChannelIndex, Index), parameter.Value);
		}

		public Task WriteData(JalmenexMasterLoader loader, Parameter parameter)
		{
			return loader.WriteData(Converter.Convert(parameter.Value), Hash, ChannelIndex, Index);
		}

		/// <summary>
		/// The same value gives the same number in every run (it is built from the value's bytes).
		/// </summary>
		public int GetIdentityHashCode(object value)
		{
			return Converter.Convert(value).Select(b => (int)b).CalculateCollectionHash();
		}

		public override bool Equals(object obj)
		{
			var other = obj as JalmenexParameterCommunication;
			// Converters are compared by JalmenexType only, so two different converter instances
			// of the same JalmenexType count as equal.
			return other != null && other.Hash == Hash && other.ChannelIndex == ChannelIndex && other.Index == Index
				&& other.Converter.JalmenexType == Converter.JalmenexType;
		}

		public override int GetHashCode()
		{
			// Multiplication binds before XOR, so this is (hash × 397) ^ channel ^ index, and a
			// missing index counts the same as index 0. The converter is left out, which keeps
			// equal objects at equal hashes.
			return (Hash?.GetHashCode() ?? 0) * 397 ^ ChannelIndex ^ (Index ?? 0);
		}

		public override string ToString()
		{
			return $"{Hash}{(Index.HasValue ? ":" + Index : string.Empty)} channel {ChannelIndex}";
		}
	}
}
