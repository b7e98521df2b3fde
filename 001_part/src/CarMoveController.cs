/*
 * Drives the car from an on-screen joystick: this object is the knob inside a UI pad, and dragging
 * it sets a force that grows with the knob's distance from the centre, while where the knob points
 * relative to the car gives the direction and steering. Each frame Update turns force into
 * velocity, then either slides the car along its local x axis or swings it round a turning centre,
 * and rolls the wheels the same distance. Release recentres the knob, zeroes force and sets a
 * braking rate. wheels needs four entries; the first two steer and wheels[2] fixes the wheelbase.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class CarMoveController: MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Pad width less 5 units; half of it is the knob's travel radius in OnDrag.
    /// </summary>
    private float widthParent;
    private float wheelbase;//轴距
    private float wheelRadius;//车轮半径
    /// <summary>
    /// Set in OnDrag to a value between -12 and 12, and to 0 on release; getAcceleration reads it.
    /// </summary>
    private float force = 0;//动力
    private Boolean isForcePositive;//动力是否是正值
    private Boolean isDraging;
    /// <summary>
    /// Signed speed, clamped to ±36 in getVelocity and scaled by the car's size before the car is
    /// moved.
    /// </summary>
    private float velocity = 0;
    private float accelerate = 0;

    public GameObject car;
    public GameObject[] wheels;
    public GameObject lefWheel;

    // Use this for initialization
    void Start () {
        RectTransform rt = this.transform.parent.gameObject.GetComponent<RectTransform>();
        this.widthParent = rt.rect.width - 5;
        //在runtime获取车轮直径，因为当模型改变大小后车轮直径也会改变
        wheelRadius = this.lefWheel.GetComponent<Renderer> ().bounds.size.x * 0.5f;
        // World-space distance from wheels[0] to wheels[2], taken once at the scale the car has at
        // Start.
        wheelbase = Vector3.Distance(wheels[0].transform.position,wheels[2].transform.position) ;//自动计算轴距
        isDraging = false;
    }

    // Update is called once per frame
    void Update () {
        if(car != null)
        {
            // The frame's real time step, so speed per second does not follow the frame rate.
            float timeDelta = Time.deltaTime;
            float dist = this.getDistance(timeDelta);
            if(dist != 0)
            {
                Transform cTransform = this.car.GetComponent<Transform>();
                // Scaling by localScale.x keeps travel in step with model size: velocity 10 over a
                // 0.02 s frame gives 0.2, or 0.4 at scale 2.
                dist = dist * cTransform.localScale.x;
                this.carMove(dist);
                this.wheelsMove(dist);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (!isDraging) {
            isDraging = true;
        }
        //让控制块跟着手指位置移动 
        this.transform.position = eventData.position;
        //算出控制块和控制板中心的距离
        float distance = Vector3.Distance(Vector3.zero, this.transform.localPosition);
        //角度
        float angle = this.transform.localPosition.y / distance;
        //如果控制块和控制板中心的距离大于控制板的半径，那么控制块就回到控制板边缘
        if (distance > this.widthParent * 0.5f) {
            // Keeps the direction and pulls the knob to the rim: with radius 97.5 and the knob at
            // (120, 90), distance 150, it lands at (78, 58.5).
            float x = this.transform.localPosition.x / distance * this.widthParent * 0.5f;
            float y = angle * this.widthParent * 0.5f;
            this.transform.localPosition = new Vector3(x, y, 0);
            distance = this.widthParent * 0.5f;
        }
        /*
            动力计算公式：手指控制块偏离中心距离与从中心移到控制板边缘距离的比例。
            因为手指控制块最远可以偏离控制板中心控制板半径的距离
        */
        this.force = distance * 12 / (this.widthParent * 0.5f); 

        Vector3 vControlLocalPoint = this.getControlLocalPoint();
        Debug.Log ("OnDrag vControlLocalPoint.x " + vControlLocalPoint.x);
        // The knob offset is read in car-local space; a negative x means it points behind the car,
        // so the force is negated to drive in reverse.
        if (vControlLocalPoint.x < 0)
        {
            this.force = -this.force;

        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        this.transform.localPosition = new Vector3(0, 0, 0);
        isDraging = false;
        this.force = 0;
        // After release the braking rate equals the release speed, so the car stops after about 1 s.
        this.accelerate = 0 - this.velocity * 1;
        this.wheelSteeringRotation (0f);
        Debug.Log ("OnPointerUp force " + force);
    }

    /// <summary>
    /// Grows a box from a zero-size one at the world origin, so the result always contains the
    /// origin; with no renderers it stays that empty box.
    /// </summary>
    public Bounds Calculate(GameObject gameObject)
    {
        // 新建包围盒数据，包围盒中心在原心(0,0,0)
        Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);

        // 包围盒的大小应根据不同3D物体获取相应的占用大小来确定
        Renderer[] renders = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renders)
        {
            bounds.Encapsulate(render.bounds); // 通过不断包含render进来，扩展整个Render占用的体积
        }

        return bounds;
    }

    private float getAcceleration(){
        float acceleration = 0;
        // Coasting uses the braking rate from release; with the force along the motion or from a
        // standstill, the force alone is the acceleration; against the motion the speed is
        // subtracted too, so velocity 10 with force -6 gives -16 and the car stops faster.
        if (this.force == 0) {
            acceleration = accelerate;
        } else {
            Boolean bDirection = this.force * this.velocity >= 0;
            if(bDirection){
                acceleration = this.force;
            }else{
                acceleration = -this.velocity + this.force; 
            }
        }
        return acceleration;
    }

    private float getVelocity(float timeDelta){
        // With no force and no speed nothing changes, and the stored braking rate is not applied.
        if (this.force == 0 && this.velocity == 0) {
            return this.velocity;
        }
        float acceleration = this.getAcceleration();
        float nVelocity = this.velocity;
        this.velocity = this.velocity + (timeDelta * acceleration);
        // While coasting, reaching zero or changing sign pins velocity at 0, so braking never
        // turns into reversing.
        if (this.force == 0 && nVelocity * this.velocity <= 0) {
            this.velocity = 0;
        }
        if (this.velocity > 36) {
            this.velocity = 36;
        } else if (this.velocity < -36) {
            this.velocity = -36;
        }
        Debug.Log ("getVelocity : " + this.velocity + " timeDelta " + timeDelta + " acc " + acceleration);
        return this.velocity;
    }
    private float getDistance(float timeDelta){
        // Velocity is updated before use, so this frame's distance already reflects this frame's
        // acceleration.
        this.getVelocity (timeDelta);
        return this.velocity * timeDelta;
    }

    //滚动的角度就是根据前进的距离除以车轮的半径。
    private void wheelsMove(float dist){
        Debug.Log ("wheelsMove : " + dist);
        // Roll in radians is distance over radius, and Mathf.Rad2Deg converts to degrees. For
        // example, 0.1 / 0.35 gives about -16.4°.
        float move = -dist/wheelRadius;
        // Indexes wheels 0 to 3, so the array needs four entries; steered and fixed wheels roll
        // alike.
        for (int i = 0; i < 4; i++) {
            Transform wt = this.wheels [i].GetComponent<Transform> ();
            wt.Rotate (new Vector3 (0f, 0f, Mathf.Rad2Deg * move));//车轮一直滚动的速度跟汽车前进的速度是一致的。
        }
    }

    private void wheelSteeringRotation(float angle){
        // Only wheels[0] and wheels[1] steer; their local X and Z angles are kept so the rolling
        // set by wheelsMove is not undone.
        Transform fwt = this.wheels [0].GetComponent<Transform> ();
        Transform fwt1 = this.wheels [1].GetComponent<Transform> ();
        fwt.localEulerAngles = new Vector3 (fwt.localEulerAngles.x, angle, fwt.localEulerAngles.z);
        fwt1.localEulerAngles = new Vector3 (fwt1.localEulerAngles.x, angle, fwt1.localEulerAngles.z);
    }

    private void carMove(float dist){
        float steeringAngle = this.calcSteeringAngle ();

        this.wheelSteeringRotation (steeringAngle);

        Transform ct = this.car.GetComponent<Transform> ();
        Debug.Log ("steeringAngle " + steeringAngle);
        // A zero angle moves straight along the car's local x; otherwise the car turns about the
        // centre by arc length over radius, e.g. dist 0.4, radius 5 and scale 2 give 0.04 rad,
        // about 2.3°.
        if (steeringAngle != 0f) {
            float steeringRadius = this.calcSteeringRadius (steeringAngle);
            Vector3 steeringCenter = this.calcSteeringCenter (steeringRadius);
            ct.RotateAround(steeringCenter,Vector3.down,dist/(steeringRadius * ct.localScale.x)*Mathf.Rad2Deg);//圆周公式
        } else {
            ct.Translate (new Vector3 (dist, 0f, 0f),Space.Self);
        }
    }

    private Vector3 getControlLocalPoint(){
        Transform cct = car.GetComponent<Transform> ();
        // Lays the knob offset, negated, onto the ground at the car's position (knob x to world x,
        // knob y to world z) and keeps the car's own height, so only the horizontal direction
        // counts.
        Vector3 globalPosition = new Vector3 (-this.transform.localPosition.x + cct.position.x, cct.position.y, - this.transform.localPosition.y + cct.position.z); 
        Vector3 localPosition = cct.InverseTransformPoint (globalPosition);
        return localPosition;
    }
    //计算方向盘的旋转角度，也是车轮的旋转角度。
    private float calcSteeringAngle(){
        Vector3 vControlLocalPoint = this.getControlLocalPoint ();
        float sAngle = 0f;
        if (vControlLocalPoint != Vector3.zero) {
            // Vector3.Angle is unsigned, 0 to 180; the z test below supplies the sign.
            sAngle = Vector3.Angle (Vector3.right, vControlLocalPoint);
        }
        if(vControlLocalPoint.z > 0)
        {
            sAngle = 0 - sAngle;
        }

        // Folds backward directions onto the forward range so reversing steers the same way: 120°
        // becomes 60°, and halving gives 30°, so wheels turn at most 45°.
        if (sAngle > 90f) {
            sAngle = 180f - sAngle;
        } else if (sAngle < -90) {
            sAngle = -(180f + sAngle);
        }
        return sAngle * 0.5f;
    }

    private float calcSteeringRadius(float steeringAngle)
    {
        // The radius is signed and picks the turning side; 30° gives wheelbase / tan(-30°), about
        // -1.73 × wheelbase.
        float sRadius = wheelbase / Mathf.Tan (-steeringAngle * Mathf.Deg2Rad);//前轮偏角和轴距确定汽车拐弯半径
        return sRadius;
    }

    private Vector3 calcSteeringCenter(float steeringRadius)//转向中心
    {
        // The centre sits half a wheelbase behind the car origin along local x and the radius to
        // the side along local z, converted to world space.
        Vector3 wheelCenterPoint = new Vector3 (-wheelbase * 0.5f, 0f, steeringRadius);
        Transform ctr = car.GetComponent<Transform> ();
        return ctr.TransformPoint (wheelCenterPoint);
    }
}
