/*
 * Tests the tag operations of CApi: a non-empty tag list from the shared instance, a null result
 * from an instance built with CustomInstance(1), and a create, update, re-parent, reposition, read
 * and delete sequence on tags the test makes itself. Each step of the last test builds on the one
 * before, since later tags use the first tag's Id as parent. At the end it deletes all three tags
 * it created.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Api.DataModel;

namespace AutoTestAddOnV2Tests
{
    [TestClass]
    public class ApiTagTests
    {
        [TestMethod]
        public async Task ApiTagTests_GetAllTags()
        {
            Assert.IsTrue((await CApi.Instance.GetTagsAllAsync())?.Count > 0);
        }

        [TestMethod]
        public async Task ApiTagTests_GetAllTagsTimeout()
        {
            // The test passes only if the call returns null; an exception would fail it instead.
            Assert.IsTrue(await CApi.CustomInstance(1).GetTagsAllAsync() == null);
        }


        [TestMethod]
        public async Task ApiTagTests_CreateUpdateAndDeleteTag()
        {
            var api = CApi.Instance;
            var addedTagIds = new List<int>();
            try
            {
                // Create new tag test
                var tagToCreate = new CApiTag()
                {
                    Children = new List<int>(),
                    Color = null,                 // allowed as parameter
                    Id = -1,                      // id should be ignored
                    Name = "Test Tag",            // name has to be present
                    ParentId = null,              // parent is optional
                };
                // Later steps read the server-assigned Id, Position and Color from the returned
                // tag, not from tagToCreate, whose -1 Id must be replaced by a positive one.
                var createdTag = await api.CreateTagAsync(tagToCreate);
                Assert.IsNotNull(createdTag);
                CollectionAssert.AreEqual(createdTag.Children, tagToCreate.Children);
                Assert.IsNotNull(createdTag.Position);         // position is created automatically
                Assert.IsNotNull(createdTag.Color);            // color is created automatically if not give
                Assert.IsTrue(createdTag.Id > 0);              // id > 0
                Assert.AreEqual(createdTag.Name, tagToCreate.Name);
                Assert.AreEqual(createdTag.ParentId, tagToCreate.ParentId);   // parent is empty

                // Update tag test
                createdTag.Color = "#010101";
                // Only Color changed before the update, so every other field must come back as it
                // was and the color exactly as sent.
                var updatedApiTag = await api.UpdateTagAsync(createdTag);
                Assert.IsNotNull(updatedApiTag);
                CollectionAssert.AreEqual(createdTag.Children, updatedApiTag.Children);
                Assert.AreEqual(updatedApiTag.Color, "#010101");
                Assert.AreEqual(createdTag.Id, updatedApiTag.Id);
                Assert.AreEqual(createdTag.Name, updatedApiTag.Name);
                Assert.AreEqual(createdTag.ParentId, updatedApiTag.ParentId);   // parent is empty

                // Create two tags with parents to set positions and parents
                var tagToCreate2 = new CApiTag()
                {
                    Children = new List<int>(),
                    Color = null,                 // allowed as parameter
                    Id = -1,                      // id should be ignored
                    Name = "Test Tag2",            // name has to be present
                    ParentId = createdTag.Id,
                };
                var tagToCreate3 = new CApiTag()
                {
                    Children = new List<int>(),
                    Color = null,                 // allowed as parameter
                    Id = -1,                      // id should be ignored
                    Name = "Test Tag3",            // name has to be present
                    ParentId = null,              // parent is optional
                };
                // Tag2 starts as a child of the first tag and Tag3 without a parent, so the
                // patches below move one tag under that parent and reorder one already there.
                var createdTag2 = await api.CreateTagAsync(tagToCreate2);
                var createdTag3 = await api.CreateTagAsync(tagToCreate3);
                Assert.IsNotNull(createdTag2);
                Assert.IsNotNull(createdTag3);

                // Change parents and positions
                createdTag3 = await api.PatchTagParentAsync(createdTag3.Id, createdTag.Id, 0);
                // Tag3 was just put at position 0 under the first tag; placing Tag2 at 0 as well
                // is why the checks expect Tag2 at 0 and Tag3 shifted to 1.
                createdTag2 = await api.PatchTagPositionAsync(createdTag2.Id!, 0);
                Assert.IsNotNull(createdTag2);
                Assert.IsNotNull(createdTag3);

                // Get created tag again
                createdTag3 = await api.GetTagByIdAsync(createdTag3.Id);

                // Check positions and parents
                Assert.AreEqual(createdTag2?.Position, 0);
                Assert.AreEqual(createdTag3?.Position, 1);

                // Check parents
                Assert.AreEqual(createdTag3?.ParentId, createdTag?.Id);

                // Delete created tag
                Assert.IsNotNull(createdTag);
                // The first tag is read again so the copy compared with the delete result reflects
                // the state after both patches.
                createdTag = await api.GetTagByIdAsync((int)createdTag!.Id!);
                Assert.IsNotNull(createdTag);
                // DeleteTagAsync returns the removed tag, which must match this fresh copy field
                // by field.
                var deletedApiTag = await api.DeleteTagAsync((int)createdTag!.Id!);
                Assert.IsNotNull(deletedApiTag);
                CollectionAssert.AreEqual(createdTag.Children, deletedApiTag.Children);
                Assert.AreEqual(createdTag.Color, deletedApiTag.Color);
                Assert.AreEqual(createdTag.Id, deletedApiTag.Id);
                Assert.AreEqual(createdTag.Name, deletedApiTag.Name);
                Assert.AreEqual(createdTag.ParentId, deletedApiTag.ParentId);   // parent is empty

                // clean up
                Assert.IsNotNull(createdTag2);
                Assert.IsNotNull(createdTag3);
                await api.DeleteTagAsync((int)createdTag2!.Id!);
                await api.DeleteTagAsync((int)createdTag3!.Id!);
            }
            catch (Exception)
            {
                foreach (var id in addedTagIds)
                {
                    Assert.IsNotNull(await api.DeleteTagAsync(id));
                }
                // After the cleanup loop the original exception is rethrown, so the test still
                // fails with its first error.
                throw;
            }

        }
    }
}
