/*
 * Component that lets a GameObject carry a HabDesign reference.
 */
using UnityEngine;

public class DesignWrapper : MonoBehaviour
{
    public HabDesign design;

}
