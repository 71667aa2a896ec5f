// Stand-in for the ObjReader library (not available here): the game only names its namespace
// (`using ObjReader;`) and calls nothing in it, so the namespace holds one empty marker type.
namespace ObjReader {
	static class ObjReaderNamespace { }
}
