using System;
using BradeNor;
using BradeNor.Collections;
using Xunit;

namespace BradeNor.Tests
{
    public class BaseLayerTests
    {
        [Fact]
        public void IntegerCollectionKeepsItsItemsAfterARemove()
        {
            var list = new IntegerCollection();
            list.Add(10); list.Add(20); list.Add(30);
            list.Remove(1);
            list.Add(40);
            Assert.Equal(3, list.Count);
            Assert.Equal(new[] { 10, 30, 40 }, new[] { list[0], list[1], list[2] });
        }
    }
}
