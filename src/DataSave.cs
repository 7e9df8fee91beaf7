/*
 * Serializable save record holding coins, a version number, per-item lock flags and one CarSet per
 * car; [System.Serializable] lets a BinaryFormatter write it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DataSave
{
    [System.Serializable]
    public class CarSet
    {
        public bool isLock;
        public int color;
        public float fuel;
        public List<bool> colorLock;

        public CarSet(bool isLock, int color, float fuel, List<bool> colorLock)
        {
            this.isLock = isLock;
            this.color = color;
            this.fuel = fuel;
            this.colorLock = colorLock; 
        }
    }

    public int coin;
    public int version;
    
    public List<bool> itemLockList;

    public List<CarSet> cars;

}
