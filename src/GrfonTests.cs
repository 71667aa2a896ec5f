using UnityEngine;
using System.Collections.Generic;

using GRFON;

// GRFON unit tests
public class GrfonTests : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log("=========== GRFON Tests ===========");

		// Writes out a collection:
		GrfonCollection testCollection = new GrfonCollection();
		// add key/value pairs
		testCollection["foo"] = new GrfonValue("bar");
		testCollection["baz"] = new GrfonValue("bamf");
		// and a regular list
		testCollection.Add(new GrfonValue("list zero"));
		testCollection.Add(new GrfonValue("list one"));
		testCollection.Add(new GrfonValue("list two"));
		// and a more complex value
		GrfonCollection innerCollection = new GrfonCollection();
		innerCollection["hair"] = new GrfonValue("brown");
		innerCollection["eyes"] = new GrfonValue("blue");
		innerCollection["height"] = new GrfonValue(156f, "G");
		innerCollection["measurements"] = new GrfonValue(new List<float>{36f, 24f, 35f}, "G");
		testCollection["attributes"] = innerCollection;

		// Output the collection to a string buffer
		var output = new GrfonBufferOutput();
		testCollection.SerializeTo(output, true, false);
		ErrorIfNotEqual( output.Text("\n"), "attributes: {\n\teyes: blue\n\thair: brown\n\theight: 156\n\tmeasurements: 36 24 35\n}\nbaz: bamf\nfoo: bar\nlist zero\nlist one\nlist two" );

		// Check for line numbers
		Debug.Log(string.Format("baz line number: {0}", testCollection["baz"].lineNum));
		Debug.Log(string.Format("list(1) number: {0}", testCollection[1].lineNum));
		Debug.Log("--------");

		// And now for some parsing tests
		string grfonString = @"
				42

				// Blank lines and comments, no problem!
				test1: foo  // end-of-line comment
				test2: {
					bar
					baz
				}
				test3: {apple; strawberry; banana}
				test4: {one: 1; two: 2}";

		var deserializer = new GrfonDeserializer(new GrfonStringInput(grfonString));
		var rootNode = deserializer.Parse();
		output = new GrfonBufferOutput();
		rootNode.SerializeTo(output, true, false);

		// Test converter functions
		grfonString = @"// Testing a one-line key/value collection...
				one: 1; three: 3
				two: { twoA: 2a; twoB: 2b\;and done! }";
		deserializer = new GrfonDeserializer(new GrfonStringInput(grfonString));
		var collection = deserializer.Parse() as GrfonCollection;
		ErrorIf( collection == null );
		ErrorIfNotEqual( collection["one"].ToString(), "1" );
		ErrorIfNotEqual( collection["three"].ToString(), "3" );

		innerCollection = collection["two"] as GrfonCollection;
		ErrorIf( innerCollection == null );
		ErrorIfNotEqual( innerCollection["twoA"].ToString(), "2a" );
		ErrorIfNotEqual( innerCollection["twoB"].ToString(), "2b;and done!" );

		// Test the converter functions
		collection["bigNum"] = "50E6";             // A number represented as a string, in scientific notation
		int num = collection.GetInt("bigNum", 0);  // Retreive it as an int
		ErrorIf( num != 50E6f );                   // It's converted back into a number
	}

	// Dump buffer output to the debug log
	void Dump(GrfonBufferOutput buffer, bool includeLineNumbers = true) {
		int i = 0;
		foreach (string s in buffer.Lines) {
			string lineNumText = string.Empty;
			if (includeLineNumbers) {
				lineNumText = string.Format("{0:000}  ", i);
			}
			Debug.Log(lineNumText + s);
			i++;
		}
	}

	void ErrorIf(bool condition) {
		if (condition) {
			Debug.LogError("GRFON unit test failed.");
		}
	}

	void ErrorIfNotEqual(string actual, string expected) {
		if (actual != expected) {
			Debug.LogError("GRFON unit test failed;\nexpected: " + expected + "\nactual: " + actual);
		}
	}


}
