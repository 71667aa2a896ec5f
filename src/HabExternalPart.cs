public abstract class HabExternalPart : HabPart {

    protected HabExternalPart() {
    }

    public override bool IsHabModule() {
        return false;
    }

    /** Mass of shell */
    public override float ShellMass() {
        return 0;
    }

    /** Mass of pressure shell (Zubrin-Wagner) */
    public override float PressureShellMass() {
        return 0;
    }

    /** Mass of horizontal soil shielding */
    public override float SoilMass() {
        return 0;
    }

    /** Mass of vertical shield shielding */
    public override float ExtraShieldMass() {
        return 0;
    }

    /** Living area within volume */
    public override float LivableArea(float maxSlope = 45f, float minG = 0.5f, float maxG = 1.1f) {
        return 0;
    }

    /** Interior volume (M3) */
    public override float Volume() {
        return 0;
    }

    /** Thickness of pressure shell */
    public override float PressureShellThickness() {
        return 0;
    }

    /** Mass */
    public override float Mass() {
        UnityEngine.Debug.LogWarning("Subclass " + TypeName + " should override Mass()");
        return 100f;
    }

    /** For external parts: is it functioning as a bearing? */
    public override bool ActsAsBearing() {
        return true;
    }

    /** Moments of inertia (kg * M2) */
    public override UnityEngine.Vector3 MomentsOfInertia() {
        return UnityEngine.Vector3.zero;
    }
}
