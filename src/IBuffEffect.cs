/*
 * Contract for a buff that an Owner fighter puts on a Target fighter. Apply and Remove bracket its
 * effect, and Update advances it by a time step and returns a bool. Stack receives an added stack
 * count, and Duration can be changed after creation.
 */
using System.Collections.Generic;
using cfg.Fighter;

public interface IBuffEffect
{
    int BuffId { get; }
    BuffDetail Detail { get; }
    FighterEntity Target { get; }
    FighterEntity Owner { get; }

    int StackCount { get; }

    float Duration { get; set; }

    void Apply();
    void Remove();

    bool Update(float deltaTime);

    bool Stack(int stackCount);

    List<string> Tags { get; }
}
