/*
 * Defines the action records passed to ActionWatcher.Note. Each subclass carries the design or
 * colony the action concerns, and ToString gives the runtime type name for logs.
 */
using System;

namespace Action
{
	public class Base
	{
		public override string ToString ()
		{
			return GetType().Name;
		}
	}

	public class DesignChange: Base {
		public HabDesign design;
		public DesignChange(HabDesign design) {
			this.design = design;
		}
	}

	public class SimDay: Base {
		public Colony colony;
		public SimDay(Colony colony) {
			this.colony = colony;
		}
	}

	public class Build: Base {
		public Colony colony;
		public Build(Colony colony) {
			this.colony = colony;
		}
	}

}
