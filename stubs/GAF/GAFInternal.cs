// Stand-in for GAF's player types (GAFInternal.Core): wrap modes, clip interfaces, settings, sequence data.
namespace GAFInternal.Core
{
	public enum GAFWrapMode { Once, Loop, None, Stop }

	public interface IGAFBaseClip
	{
		uint getCurrentSequenceIndex();
		string sequenceIndexToName(uint index);
	}

	public interface IGAFMovieClip : IGAFBaseClip
	{
		void setSequence(string name, bool play = true);
	}

	public class GAFAnimationPlayerSettings
	{
		public GAFWrapMode wrapMode = GAFWrapMode.Loop;
		public float targetFPS = 30f;
		public int spriteLayerValue;
	}

	public class GAFSequenceData
	{
		public GAFSequenceData(string name, uint startFrame) { this.name = name; this.startFrame = startFrame; }
		public string name { get; }
		public uint startFrame { get; }
	}
}

// The scripts import these namespaces; nothing in them is called.
namespace GAF.Assets { internal static class NamespaceMarker { } }
namespace GAF.UI { internal static class NamespaceMarker { } }
