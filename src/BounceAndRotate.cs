/*
 * Animates a prop by bobbing it up and down, optionally pulsing its scale, and spinning it about
 * an axis. InitIdentities captures the rest pose once, either from Start when autoStart is set or
 * from Init. Every frame is then computed from that pose. Reset puts the pose back and allows a
 * fresh capture.
 */
using UnityEngine;

public class BounceAndRotate : BaseFXComponent
{
    public	float	rotationSpeed	= 150.0f;
    public	float	bounceSpeed		= 5.0f;
    public	float	bounceHeight	= 0.15f;
    public	bool	autoStart;
    public	bool	isAbs;
    public	float	scaleIncrement;
    public	Vector3	rotationAxis	= Vector3.up;
    public	bool	scaleMaintainOrigionalSize;

    Vector3		rot;
    Vector3		identityPos;
    Vector3		identityScale		= Vector3.one;
    Quaternion	identityRot;
    Matrix4x4	identityMatrix;
   	float		xOffset;
    float		lastTime;
    bool		isInitialized;

    Transform	myTrans;

    void Start()
    {
        if (autoStart)
        {
            InitIdentities();
        }
    }

    public override void Init(SpawnpointLocation.Type type, object customParam)
    {
        InitIdentities();
    }

    public override void Reset()
    {
        myTrans = transform;
        myTrans.localPosition = identityPos;
        myTrans.rotation = identityRot;
        myTrans.localScale = identityScale;
        isInitialized = false;
    }

    void InitIdentities()
    {
        if (isInitialized)
        {
            return;
        }
        myTrans = transform;
        identityPos = myTrans.localPosition;
        identityRot = myTrans.rotation;
        identityScale = myTrans.localScale;
        identityMatrix = myTrans.localToWorldMatrix;
        // The world z position shifts the time base, so props at different depths bob out of step.
        xOffset = myTrans.position.z;
        lastTime = Time.realtimeSinceStartup;
        isInitialized = true;
    }

    void Update()
    {
        if (myTrans == null)
        {
            return;
        }
        float _CurTime = Time.realtimeSinceStartup + xOffset;
        float _Diff = _CurTime - lastTime;
        lastTime = _CurTime;
        if (bounceHeight != 0.0f)
        {
            float	_Bounce = Mathf.Sin(_CurTime * bounceSpeed);
            float	y = _Bounce * bounceHeight;
            // isAbs folds the sine wave so the object only rises above its rest height, like
            // hopping.
            if (isAbs)
            {
                y = Mathf.Abs(y);
            }
            myTrans.localPosition = new Vector3(identityPos.x, identityPos.y + y, identityPos.z);
            if (scaleIncrement > 0.0f)
            {
                // With scaleIncrement 0.1, the scale swings between 0.9 and 1.1 of rest size. When
                // scaleMaintainOrigionalSize subtracts the increment, it swings between 0.8 and
                // 1.0 instead.
                float		_ScaleBounce = 1.0f + (_Bounce * scaleIncrement);
                if (scaleMaintainOrigionalSize)
                {
                    _ScaleBounce -= scaleIncrement;
                }
                myTrans.localScale = identityScale * _ScaleBounce;
            }
        }
        // The spin rate is rotationSpeed degrees per second of elapsed time, about the axis mapped
        // through the rest transform's matrix.
        myTrans.Rotate(identityMatrix.MultiplyVector(rotationAxis), _Diff * rotationSpeed);
    }
}
