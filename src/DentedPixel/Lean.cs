using UnityEngine;

// ********************** Utilities ***************************************************

public enum Technologies{
	Nothing,
	Mining,
	Fishing,
	AnimailHusbandry,
	Farming,
	Construction,
	Forestry,
	Riding,
	Sailing
};

public enum LeanProp { // options for different valid properties that you can tween
	position, localPosition, x, y, z, localX, localY, localZ, scale, color /* DO NOT MOVE FROM LAST*/
}
 
namespace DentedPixel {
	public class LeanDummy {}
}
