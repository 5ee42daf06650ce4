using System;
using System.Linq;
using Balance;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

public class TaskTests
{
    readonly ITestOutputHelper output;
    public TaskTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Probe()
    {
        NewGameTests.StartTheWorld();
        foreach (var g in Headless.Exceptions.Select(e => string.Join(" | ", e.ToString().Split('\n').Take(3))).GroupBy(x => x)) output.WriteLine("EXC " + g.Count() + " " + g.Key);
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        foreach (var h in R.game.world.squad.Heroes)
        {
            var hero = (Hero)h.Instance;
            output.WriteLine(hero.name + " state " + hero.CurrentState + " canSelect " + hero.CanSelect + " behaviours " + hero.Animator.GetBehaviours<CharacterState>().Length + " pos " + hero.transform.position);
        }
        foreach (var p in R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any()))
            output.WriteLine(p.caption + " " + string.Join(",", p.Tasks.Select(t => t.task.name + "/" + (t.task.InteractionAnimation == null ? "null" : t.task.InteractionAnimation.name) + "/" + (t.CustomPostAction != null) + "/" + t.task.postAction)) + " at " + p.InstancePos + " room " + (p.room != null));
    }
}
