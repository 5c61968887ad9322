/*
 * Registers scenarios and their scripts from "scenario" and "script" elements. Scenario ids and
 * script ids must each be unique across all Parse calls on one table, and scripts are indexed
 * globally by id. Each script links back to its scenario.
 */
using System.Linq;
using System.Collections.Generic;

using System.Xml.Linq;

namespace Bravonex.Class {
	/* Express predefined tables */
	public class ScriptTable {
		public class Scenario {
			public string Id { get; internal set; }
			public Dictionary<string, Script> Scripts { get; internal set; }
		}
		public class Script {
			public string Id { get; internal set; }
			public string Name { get; internal set; }
			public string Src { get; internal set; }
			public bool Encrypted { get; internal set; }
			public Scenario Scenario { get; internal set; }
		}

		private Dictionary<string, Scenario> scenarios;
		private Dictionary<string, Script> scripts;

		public ScriptTable() {
			scenarios = new Dictionary<string, Scenario>();
			scripts = new Dictionary<string, Script>();
		}

		/// <summary>
		/// Returns only the ids of the scripts found in this call. ConstantValueTable creates one
		/// child table for each of them.
		/// </summary>
		public List<string> Parse(XElement root) {
			var parsed =
				from e in root.Elements("scenario")
				select new Scenario {
					Id = e.AttributeNNString("id"),
					Scripts = e.Elements("script").Select(e1 => new Script {
						Id = e1.AttributeNNString("id"),
						Name = e1.AttributeString("name"),
						Src = e1.AttributeNNString("src"),
						Encrypted = e1.AttributeBool("encrypted", false)
					}).ToDictionary(s => s.Id)
				};
			foreach(var scenario in parsed) {
				if(scenarios.ContainsKey(scenario.Id)) {
					throw new System.Exception("ID:" + scenario.Id + " of the scenario is already defined.");
				}
				scenarios.Add(scenario.Id, scenario);
				foreach(var script in scenario.Scripts.Values) {
					script.Scenario = scenario;
					if(scripts.ContainsKey(script.Id)) {
						throw new System.Exception("ID:" + script.Id + " of the script is already defined.");
					}
					scripts.Add(script.Id, script);
				}
			}
			// The query is enumerated again here and builds new objects, but only the ids are
			// read, so the result matches the registered scripts.
			return parsed.SelectMany(s => s.Scripts.Values).Select(s => s.Id).ToList();
		}

		public Script FindScript(string key) {
			if(key == null) {
				throw new System.Exception("Key must not be null on fetching script.");
			}
			Script script;
			scripts.TryGetValue(key, out script);
			return script;
		}
	}
}
