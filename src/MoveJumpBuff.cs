/*
 * Makes the target hop as it walks. While the target stays near the height recorded at Apply and
 * is in the Idle stage, Update sums its horizontal movement. Each time the sum reaches the step
 * distance, Update sets the Rigidbody2D vertical velocity to the jump velocity times StackCount.
 * Step distance and jump velocity default to 0.3 and 3 and are replaced by the first MinNum and
 * Mutiplier entries when present.
 */
using System.Collections.Generic;
using cfg.Fighter;
using UnityEngine;

/// <summary>
/// 移动跳跃Buff
/// </summary>
public class MoveJumpBuff : IBuffEffect
{
    private float _stepDistance = 0.3f;  // 每0.3米跳一次
    private float _jumpVelocity = 3f;    // 跳跃初速度
    private float _accumDistance;
    private Vector3 _lastPos;
    private float _groundY;
    private GameObject _fx;
    private Rigidbody2D _rb;
    // 实现接口属性
    public int BuffId => Detail.IdBuff;
    public BuffDetail Detail { get; }
    public FighterEntity Target { get; }
    public FighterEntity Owner { get; }
    public int StackCount { get; set; }
    public float Duration { get; set; }
    public List<string> Tags { get; } = new List<string>();

    public MoveJumpBuff(BuffDetail detail, FighterEntity target, FighterEntity owner, float duration)
    {
        Detail = detail;
        Target = target;
        Owner = owner;
        Duration = duration;
        StackCount = 1;

        _lastPos = target.transform.position;
        _groundY = target.transform.position.y;
        // 获取刚体
        Target.TryGetComponent(out _rb);
        // 可以从Buff表中的参数里修改
        if (detail.MinNum != null && detail.MinNum.Count > 0)
        {
            _stepDistance = detail.MinNum[0];
        }
        if (detail.Mutiplier != null && detail.Mutiplier.Count > 0)
        {
            _jumpVelocity = detail.Mutiplier[0];
        }
    }

    public void Apply()
    {
        _fx = FxManager.Instance.PlayEffect(Detail.FxPath, Target);
        // Apply reads the position again, so the ground height and last position match the moment
        // the buff takes effect rather than construction time.
        _lastPos = Target.transform.position;
        _groundY = Target.transform.position.y;
        _accumDistance = 0f;
    }

    public void Remove()
    {
        FxManager.Instance.ReturnEffect(_fx);
    }

    public bool Update(float deltaTime)
    {
        if (Target.IsDead()) return false;
        Vector3 currentPos = Target.transform.position;

        // 检查是否在地面上
        if (CheckIsGrounded(currentPos.y) && Target.Stage == State.Idle)// 地面跳跃
        {
            // 计算水平移动距离
            float horizontalMove = Mathf.Abs(currentPos.x - _lastPos.x);
            // Example: a step of 0.3 with 0.2 moved per frame gives 0.2, then 0.4, which jumps and
            // leaves 0.1.
            _accumDistance += horizontalMove;

            // 移动距离累计达到阈值，开始跳跃
            if (_accumDistance >= _stepDistance)
            {
                if (_rb != null)
                {
                    float jumpForce = _jumpVelocity * StackCount;
                    // The horizontal velocity is kept and only the vertical component is
                    // overwritten.
                    _rb.velocity = new Vector2(_rb.velocity.x, jumpForce);
                }
                _accumDistance -= _stepDistance;
            }
        }
        // This is updated every frame, airborne or not, so distance covered off the ground is
        // never added to the sum.
        _lastPos = currentPos;
        return false;
    }

    /// <summary>
    /// 检查当前位置是否接近地面
    /// </summary>
    private bool CheckIsGrounded(float currentY)
    {
        // 允许0.05的误差范围，解决浮点精度问题
        return Mathf.Abs(currentY - _groundY) <= 0.05f;
    }

    public bool Stack(int stackCount)
    {
        StackCount = stackCount;
        return true;
    }
}
