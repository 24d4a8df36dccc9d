/*
 * Pairs a root transform with a map from each renderer under it to that renderer's material array,
 * which MaterialHelper.RestoreMaterials later reassigns.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialBackup
{
    public Transform target;

    public Dictionary<Renderer, Material[]> materialLinkage;
    public MaterialBackup(Transform target)
    {
        this.target = target;

        materialLinkage = MaterialHelper.MakeMaterialBackups(target);
    }

    public MaterialBackup(Transform target, Dictionary<Renderer, Material[]> materialLinkage)
    {
        this.target = target;
        this.materialLinkage = materialLinkage;
    }
}
