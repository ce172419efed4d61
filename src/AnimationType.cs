/*
 * Animation states grouped by where they play. Members take implicit values 0 to 16 in declaration
 * order, so inserting one renumbers every member after it.
 */
using UnityEngine;

//	The animations, grouped by where they are used
public enum AnimationType
{
	//	Ground
	Run,                        //	0
	Left,                       //	1
	Right,                      //	2
	Jump,						//	3
	Roll,                       //	4
    
    //  Collision
	FrontCollision,				//	5
	LeftCollision,              //	6
	HalfCollision,              //	7
    
	//	Idle
	Fly,                        //	8
	DiveOnce,                   //	9
    JetPack,                    //  10
	Salto,                      //	11
	Boost,						//	12
    
    //  Bonus
    StartRail,                  //  13
    RailRide,                   //  14
    StopRail,                   //  15
    
    //  Idle
    Idle                        //  16
};
