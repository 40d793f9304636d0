/*
 * Checks PermutationService's hashing and permutation helpers. The hash comes back through a ref
 * argument. The permutation is deterministic, depends on both key and value, and can go into a URL
 * query as it is.
 */
using System;
using SelraVia.Services;
using Xunit;

namespace SelraVia.Tests
{
    public class PermutationTests
    {
        [Fact]
        public void HashIsTheHexSha256OfTheMessage()
        {
            string hash = "";

            Assert.True(PermutationService.ComputeHashFunction("abc", ref hash));
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", hash);
        }

        [Fact]
        public void PermutationDependsOnKeyAndValueAndIsSafeInAQuery()
        {
            // The value holds plus, ampersand and equals, which would otherwise change meaning
            // inside a URL query.
            string permuted = PermutationService.Permutation("SERIAL1", "p+ss&word=1");

            Assert.Equal(permuted, PermutationService.Permutation("SERIAL1", "p+ss&word=1"));
            Assert.NotEqual(permuted, PermutationService.Permutation("SERIAL2", "p+ss&word=1"));
            Assert.NotEqual(permuted, PermutationService.Permutation("SERIAL1", "p+ss&word=2"));
            // Being equal to its own escaped form means no character of the result needs
            // percent-encoding.
            Assert.Equal(permuted, Uri.EscapeDataString(permuted));
            Assert.DoesNotContain("p+ss", permuted);
        }
    }
}
