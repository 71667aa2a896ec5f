/*
 * Base of the game's mods: data packages loaded from GRFON text by ModManager. Each kind of mod
 * (BuildingMod, ProjectMod, SquawkMod) reads its own keys; the base only remembers which file it
 * came from, for warnings about bad data.
 */
public abstract class Mod {

	// name of the data file this mod was read from
	public readonly string source;

	protected Mod(string source) {
		this.source = source;
	}
}
